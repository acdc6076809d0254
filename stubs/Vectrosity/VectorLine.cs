// Stand-in for Vectrosity, a line renderer: nothing is drawn. The line keeps the caller's points
// list (no copy), has its own GameObject's RectTransform, and Draw() records the points as drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {

    public enum LineType { Continuous }

    public enum Joins { Weld }

    public class VectorLine {
        public readonly string name;
        public readonly List<Vector2> points2;
        public readonly float lineWidth;
        public readonly LineType lineType;
        public readonly Joins joins;
        public Material material;
        public Color color;
        public float maxWeldDistance;
        public Transform drawTransform;
        public RectTransform rectTransform { get; }

        // Readable state: a copy of the points at the last Draw(), and how often it was drawn.
        public List<Vector2> drawnPoints = new List<Vector2>();
        public int drawCount;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType, Joins joins) {
            this.name = name;
            points2 = points;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            rectTransform = new GameObject(name).GetComponent<RectTransform>();
        }

        public void Draw() {
            drawnPoints = new List<Vector2>(points2);
            drawCount++;
        }
    }
}
