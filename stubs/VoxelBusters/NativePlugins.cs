// Stand-in for VoxelBusters Cross-Platform Native Plugins: the device's native rate-my-app
// dialog. Nothing is shown; each dialog and store-page request is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins {

    public static class NPBinding {
        public static Utility Utility { get; } = new Utility();
    }

    public class Utility {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public class RateMyApp {
        public class Settings {
            public string Title { get; set; }
            public string Message { get; set; }
            public string RateItButtonText { get; set; }
            public string RemindMeLaterButtonText { get; set; }
            public string DontAskButtonText { get; set; }
        }

        // A dialog as shown: the settings' texts and the button names (rate, later, don't ask).
        public class Dialog {
            public string title, message;
            public string[] buttons;
        }

        // The live settings object the dialog reads.
        public Settings RateMyAppSettings { get; } = new Settings();

        // Readable state.
        public string[] ButtonNames { get; private set; }
        public List<Dialog> ShownDialogs { get; } = new List<Dialog>();
        public int StorePageRequests { get; private set; }

        public void SetButtonNames(string[] names) {
            ButtonNames = names == null ? null : (string[])names.Clone();
        }

        public void AskForReview() {
            Settings s = RateMyAppSettings;
            Dialog d = new Dialog {
                title = s.Title, message = s.Message,
                buttons = ButtonNames ?? new[] { s.RateItButtonText, s.RemindMeLaterButtonText, s.DontAskButtonText }
            };
            ShownDialogs.Add(d);
            Debug.Log("RateMyApp dialog: " + d.title + " / " + d.message + " [" + string.Join(" | ", d.buttons) + "]");
        }

        public void OnPressingRateMyApp() {
            StorePageRequests++;
            Debug.Log("RateMyApp: opening the store page");
        }
    }
}
