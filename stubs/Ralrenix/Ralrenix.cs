// Stand-in for the Ralrenix toolbox (a helper library that can't be had here): the two helpers
// the channel swiping uses.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ralrenix {

    public static class Toolbox {
        // One screen width in the canvas's units: the reference width, or Screen.width when the
        // canvas has none.
        public static float ScreenEdgeAlpha(CanvasScaler scaler) {
            float width = scaler != null ? scaler.referenceResolution.x : 0;
            return width != 0 ? width : Screen.width;
        }
    }

    public static class CircleCalculation {
        public static float SinForDegree(float degrees) {
            return (float)Math.Sin(degrees * Math.PI / 180);
        }
    }
}
