/*
 * Manages the single application-data folder that holds the imported map tile source. Each import
 * first wipes and recreates that folder and then copies the chosen files in, so only one import is
 * kept at a time. The remaining methods clear the folder, test whether it is empty, or find the
 * imported .shp or .mbtiles file in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WatchfulModels.Utilities;

namespace WatchfulMapsui.Managers;
public static class TileFileManager
{
    public static void ImportMbtilesFile(string tileFileFullPath)
    {
        var fileName = Path.GetFileNameWithoutExtension(tileFileFullPath);
        var dir = Path.GetDirectoryName(tileFileFullPath) ?? throw new ArgumentException("Path must include folder");
        // Matches every file in the source folder with the same base name, so for
        // C:\maps\coast.mbtiles a coast.json beside it is also picked up and copied.
        var files = Directory.GetFiles(dir, $"{fileName}.*");
        var tilefileFolder = PathUtilities.GetApplicationDataTilefileFolder();
        // The folder is wiped before copying, so the previously imported tile source is gone even
        // if a later copy fails.
        ResetFolder(tilefileFolder);
        foreach (var file in files)
        {
            var destination = Path.Combine(tilefileFolder, Path.GetFileName(file));
            File.Copy(file, destination, overwrite: true);
        }
    }

    public static void ImportShapeFile(string shapefileToImport)
    {
        var fileName = Path.GetFileNameWithoutExtension(shapefileToImport);
        var dir = Path.GetDirectoryName(shapefileToImport) ?? throw new ArgumentException("Path must include folder");
        var files = Directory.GetFiles(dir, $"{fileName}.*");
        // Each required extension maps to the file found for it; a null value marks one that is
        // still missing.
        Dictionary<string, string?> requiredExtensions = new()
        {
            {".shp", null},
            {".cpg", null},
            {".prj", null},
            {".qmd", null},
            {".dbf", null},
            {".shx", null},
        };

        foreach(var file in files)
        {
            var ext = Path.GetExtension(file);
            // Keys use the default case-sensitive comparer, so a file ending in .SHP does not
            // satisfy .shp; unlisted extensions are ignored and never copied.
            if (requiredExtensions.ContainsKey(ext))
            {
                requiredExtensions[ext] = file;
            }
        }

        // Validation runs before the folder is reset, so a missing companion file leaves the
        // existing import untouched.
        if (requiredExtensions.ContainsValue(null))
        {
            throw new FileNotFoundException("Make sure the shape files inside the folder have the same name and with these required extensions: " + string.Join(", ", requiredExtensions.Keys));
        }

        var tilefileFolder = PathUtilities.GetApplicationDataTilefileFolder();
        ResetFolder(tilefileFolder);
        foreach (var file in requiredExtensions.Values)
        {
            var name = Path.GetFileName(file);
            var destination = Path.Combine(tilefileFolder, name);
            File.Copy(file!, destination, overwrite: true);
        }
    }

    /// <summary>
    /// Deletes the folder and all its contents recursively, then recreates it empty.
    /// </summary>
    private static void ResetFolder(string applicationDataTilefileFolder)
    {
        if (Directory.Exists(applicationDataTilefileFolder))
        {
            Directory.Delete(applicationDataTilefileFolder,true);
        }
        Directory.CreateDirectory(applicationDataTilefileFolder);
    }

    /// <summary>
    /// Removes only top-level files; subfolders remain, and a missing folder makes GetFiles throw.
    /// </summary>
    public static void TryClearFolder()
    {
        var di = new DirectoryInfo(PathUtilities.GetApplicationDataTilefileFolder());

        foreach (FileInfo file in di.GetFiles())
        {
            file.Delete();
        }
    }

    public static bool IsTileFolderEmpty()
    {
        var di = new DirectoryInfo(PathUtilities.GetApplicationDataTilefileFolder());
        // A missing folder counts as not empty, so false does not by itself mean a tile source is
        // present.
        if (!di.Exists)
        {
            return false;
        }
        return !di.GetFiles().Any();
    }

    private static string[] supportedTilefileExtensions = new[] { ".shp", ".mbtiles" };
    public static string? GetImportedFile()
    {
        var tilefileFolder = PathUtilities.GetApplicationDataTilefileFolder();
        if (!Directory.Exists(tilefileFolder))
        {
            return null;
        }

        // The extension match ignores case through ToLower; the result is whichever matching file
        // GetFiles lists first, or null if none matches.
        return Directory.GetFiles(tilefileFolder).Where(file => supportedTilefileExtensions.Any(file.ToLower().EndsWith)).FirstOrDefault();
    }
}
