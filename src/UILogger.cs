/*
 * Mirrors Unity log messages into a TMP text label. HandleLog timestamps and colours each message
 * by severity, trims the buffer to maxLines and stores it in pendingText; Update copies that to
 * the label only when it differs.
 */
using UnityEngine;
using TMPro;
using System.Text;

public class UILogger : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Text logText;

    public int maxLines = 50;

    private StringBuilder logBuilder = new StringBuilder();
    private string pendingText = "";

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps a disabled logger from receiving
        // messages.
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string timestamp = System.DateTime.Now.ToString("HH:mm:ss");

        // Colour tags rely on TextMeshPro rich text being enabled on logText.
        if (type == LogType.Error || type == LogType.Exception)
        {
            logBuilder.AppendLine($"<color=red>[{timestamp}] {logString}</color>");
        }
        else if (type == LogType.Warning)
        {
            logBuilder.AppendLine($"<color=yellow>[{timestamp}] {logString}</color>");
        }
        else
        {
            logBuilder.AppendLine($"[{timestamp}] {logString}");
        }

        // Limit number of lines
        string[] lines = logBuilder.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        // Only the newest maxLines lines are rebuilt into the buffer; older ones are dropped.
        if (lines.Length > maxLines)
        {
            logBuilder.Clear();
            for (int i = lines.Length - maxLines; i < lines.Length; i++)
            {
                logBuilder.AppendLine(lines[i]);
            }
        }

        pendingText = logBuilder.ToString(); // Don't update UI here!
    }

    void Update()
    {
        // Only update when necessary (in main thread)
        if (logText != null && logText.text != pendingText)
        {
            logText.text = pendingText;
        }
    }

    /// <summary>
    /// Empties the buffer and label immediately instead of waiting for Update.
    /// </summary>
    public void ClearLog()
    {
        logBuilder.Clear();
        pendingText = "";
        if (logText != null)
        {
            logText.text = "";
        }
    }
}
