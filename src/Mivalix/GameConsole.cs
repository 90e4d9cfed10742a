/*
 * A simple in-game text console toggled by the backquote key or an on-screen button. Logged
 * messages are appended to a buffer capped at the last 10000 characters. Entering a command, by
 * the Return key or the Enter button, currently just logs it back. The static members work through
 * the instance stored in `me` during Awake, so they throw if called before any GameConsole has
 * awoken.
 */
using UnityEngine;

namespace Mivalix
{
    public class GameConsole : MonoBehaviour
    {
        public bool isConsoleEnabled;
        public static GameConsole me;
        [HideInInspector] public string consoleContents = string.Empty;
        [HideInInspector] public bool isConsoleOn = false;
        [HideInInspector] public bool isFPSOn = true;
        Event e;
        string consoleInput = string.Empty;
        /// <summary>
        /// These rectangles are computed once, from the screen size when the component is created,
        /// and are not updated if the resolution changes.
        /// </summary>
        Rect consoleRect = new Rect(0, 0, Screen.width, Screen.height * 0.3f);
        Rect consoleInputRect = new Rect(0, Screen.height * 0.3f, Screen.width * 0.9f, Screen.height * 0.1f);
        Rect enterRect = new Rect(Screen.width * 0.9f, Screen.height * 0.3f, Screen.width * 0.1f, Screen.height * 0.1f);
        Rect consoleButtonRect = new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.1f);

        void Awake()
        {
            me = this;
        }

        void Update()
        {
            if (isConsoleEnabled && Input.GetKeyDown(KeyCode.BackQuote))
            {
                ToggleConsole();
            }
        }

        void OnGUI()
        {
            // These settings change the shared active skin each frame, so any other OnGUI code
            // using the same skin gets these font sizes too.
            GUI.skin.label.fontSize = 24;
            GUI.skin.textArea.fontSize = 24;
            GUI.skin.textField.fontSize = 24;
            GUI.skin.box.fontSize = 24;
            GUI.skin.button.fontSize = 24;
            GUI.skin.textArea.alignment = TextAnchor.LowerLeft;

            if (isConsoleEnabled && GUI.Button(consoleButtonRect, "Toggle Console"))
            {
                isConsoleOn = !isConsoleOn;
            }

            // Console GUI
            if (isConsoleOn)
            {
                e = Event.current;
                // The Return key submits only non-empty input, while the Enter button below also
                // submits empty text.
                if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Return && consoleInput != string.Empty)
                {
                    Command(consoleInput);
                    consoleInput = string.Empty;
                }

                if (GUI.Button(enterRect, "Enter"))
                {
                    Command(consoleInput);
                    consoleInput = string.Empty;
                }
                GUI.TextArea(consoleRect, me.consoleContents);
                consoleInput = GUI.TextField(consoleInputRect, consoleInput);
            }
        }

        /// <summary>
        /// Unlike Update and the button, these toggles do not check isConsoleEnabled.
        /// </summary>
        public static void ToggleConsole()
        {
            me.isConsoleOn = !me.isConsoleOn;
        }

        public static void ToggleConsole(bool isOn)
        {
            me.isConsoleOn = isOn;
        }

        public static void Log(object message)
        {
            if (me.isConsoleEnabled)
            {
                me.consoleContents = me.consoleContents + "\n" + message.ToString();
                // Keeps only the last 10000 characters, cutting older text from the front even
                // mid-line.
                me.consoleContents = me.consoleContents.Substring(Mathf.Max(0, me.consoleContents.Length - 10000));
            }
        }

        public static void Command(string command)
        {
            Log(command);
        }
    }

    /// <summary>
    /// Short alias that forwards to GameConsole.Log, including its isConsoleEnabled check.
    /// </summary>
    internal class Console
    {
        public static void Log(object message)
        {
            GameConsole.Log(message);
        }
    }
}
