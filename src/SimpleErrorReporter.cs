/*
 * Shows a small IMGUI Report button that opens a window where a tester types a note and sends it
 * with Logger.LogTesterNote. Every rectangle is written in a 720 by 1280 reference layout and
 * scaled to the current screen by GetScaledRect.
 */
using UnityEngine;

public class SimpleErrorReporter : MonoBehaviour {
    private bool                displayingDialog;
    private string              errorText = string.Empty;

    Rect GetRect(float x, float y, float width, float height) {
        return GetScaledRect(new Rect(x, y, width, height));
    }

    private Vector2  referenceSize = new Vector2(720, 1280);

    Rect GetScaledRect(Rect rect) {
        // Each axis scales on its own: a 1080 by 1920 screen gives 1.5 for both, turning (50, 50,
        // 500, 600) into (75, 75, 750, 900).
        float widthScale = Screen.width / referenceSize.x;
        float heightScale = Screen.height / referenceSize.y;

        rect.x *= widthScale;
        rect.y *= heightScale;
        rect.width *= widthScale;
        rect.height *= heightScale;

        return rect;
    }

    private void Awake() {
        // Cached once so OnGUI does not create a new delegate on each call.
        dWindowFunction = this.WindowFunction;
        // A 1 by 1 white texture, drawn stretched behind the window as its backdrop.
        tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, Color.white);
        tex.Apply();
    }

    private GUI.WindowFunction dWindowFunction;
    private Texture2D tex;

    void OnGUI() {
        if (displayingDialog) {
            Rect r = GetRect(50, 50, 500, 600);
            GUI.DrawTexture(r, tex);
            // The rectangle is rebuilt every frame, so the window stays at its fixed place.
            r = GUI.Window(0, r, dWindowFunction, "Report Error");
        } else {
            if (GUI.Button(GetRect(0, 0, 100, 40), "Report")) {
                // The text is cleared when the dialog opens, not when it closes.
                errorText = string.Empty;
                displayingDialog = true;
            }
        }
    }

    private void WindowFunction(int windowID) {
        errorText = GUI.TextArea(GetRect(10, 100, 480, 200), errorText);

        // Send closes the dialog and logs the note; when Send is pressed, the Cancel button call
        // is skipped for that pass.
        if (GUI.Button(GetRect(390, 30, 100, 40), "Send")) {
            displayingDialog = false;
            Logger.LogTesterNote(errorText);
        } else 
        if (GUI.Button(GetRect(10, 30, 100, 40), "Cancel")) {
            displayingDialog = false;
        }
    }
}
