/*
 * Collects log messages, keeping the newest twenty in memory as one bindable string while
 * appending each one, timestamped, to a per-day file under local application data. AddMessage runs
 * both steps: queue, write to disk, trim, rebuild LogLines.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;

namespace WatchfulAppMaui;

public partial class ObservableLog : ObservableObject
{
    private readonly Queue<string> _messages = new Queue<string>();
    private string folderPath;
    private const uint maxMessageCount = 20;
    [ObservableProperty]
    private string logLines = string.Empty;

    public ObservableLog()
    {
        var specialFolder = Environment.SpecialFolder.LocalApplicationData;
        folderPath = Path.Join(Environment.GetFolderPath(specialFolder), "Watchful", "Logs");

        // ensure the directory for the log file path exists
        Directory.CreateDirectory(folderPath);
    }

    /// <summary>
    /// Recomputed on each access, so messages logged after midnight go to the next day's file.
    /// </summary>
    public string FilePath => Path.Join(folderPath, DateTime.Now.ToString("yyyy_MM_dd") + "_logs.txt");

    public void AddMessage(LogLevel logLevel, string message)
    {
        var messageWithLevel = $"[{logLevel.ToString().ToUpper()}] {message}{Environment.NewLine}";

        _messages.Enqueue(messageWithLevel);

        //write to file
        WriteMessageToFile(messageWithLevel);

        // When the 21st message arrives the count is 21, so the oldest is dropped and twenty
        // remain.
        while (_messages.Count > maxMessageCount)
        {
            _ = _messages.Dequeue();
        }

        var sb = string.Empty;

        foreach (var log in _messages)
        {
            sb += log;
        }

        LogLines = sb;
    }

    private void WriteMessageToFile(string messageWithLevel)
    {
        Directory.CreateDirectory(folderPath);
        // The timestamp goes only into the file copy; the in-memory line keeps just level and
        // text.
        messageWithLevel = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]" + messageWithLevel;

        // ensure that the file exists
        if (!File.Exists(FilePath))
        {
            File.Create(FilePath).Dispose();
        }

        using StreamWriter sw = File.AppendText(FilePath);
        sw.Write(messageWithLevel);
    }
}
