// Stand-in for CommunityToolkit.Maui's FileSaver, IFileSaver and FileSaverResult
// (CommunityToolkit.Maui.Storage). There is no save dialog here: the folder the user would pick
// is named by the setting WATCHFUL_FILESAVER_FOLDER (default: Documents/Watchful, or the temp
// folder when there is no Documents folder). The whole stream is written to that folder under
// the given file name.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;

    public void EnsureSuccess()
    {
        if (Exception is not null)
        {
            throw Exception;
        }
    }
}

public class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            string folder = Environment.GetEnvironmentVariable("WATCHFUL_FILESAVER_FOLDER") is { Length: > 0 } setting
                ? setting
                : DefaultFolder();
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, fileName);
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            await using var file = File.Create(filePath);
            await stream.CopyToAsync(file, cancellationToken);
            return new FileSaverResult(filePath, null);
        }
        catch (Exception e)
        {
            return new FileSaverResult(null, e);
        }
    }

    static string DefaultFolder()
    {
        string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        return Path.Combine(documents.Length > 0 ? documents : Path.GetTempPath(), "Watchful");
    }
}
