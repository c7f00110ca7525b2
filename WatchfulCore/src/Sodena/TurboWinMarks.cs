/*
 * Reads a binary file of fixed-size mark records into Mark objects. ReadTurboWinMarkFile calls
 * MarshalInput in a loop; each call reads one MarkStructure's worth of bytes, marshals them into
 * the struct and builds a Mark, and the loop ends once a full record can no longer be read.
 * Coordinates are decoded first as TurboFloat48 values and, if those fall out of range, as Turbo
 * Pascal reals with the longitude negated. Before reading, the static _sourceFolder is set to the
 * mark file's folder, so note files beside it can supply comments; it keeps the folder of the most
 * recent call.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;
using Sodena;
using WatchfulCore.Reports.Sodena;
using WatchfulCore.Reports.Sodena.models;

namespace Sodena
{
    static class TurboWinMarks
    {
        private static string _sourceFolder;
        /// <summary>
        /// Defaults to printing progress to the console; ReadTurboWinMarkFile takes a parameter of
        /// the same name, and that parameter is the handler it calls.
        /// </summary>
        public static Action<double> ProgressHandler = ConsolePrint;

        static void ConsolePrint(double i)
        {
            Console.WriteLine(i);
        }

        /// <summary>
        /// Sequential layout with Pack = 1 makes Marshal.SizeOf of this struct the record length
        /// read for each mark, with no padding between fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MarkStructure
        {
            public byte NameLength;

            /// <summary>
            /// Fixed 10-element buffer; NameLength says how many of its elements are meaningful
            /// when it is turned into a string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public char[] Name;

            public byte CommentLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 39)]
            public char[] Comment;

            public byte Color;

            public byte Symbol;

            public ushort Time;

            public ushort Date;

            public ushort Depth;

            /// <summary>
            /// Six raw bytes per coordinate, decoded either as TurboFloat48 or as a Turbo Pascal
            /// real.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Latitude;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Longitude;
        }

        /// <summary>
        /// Reported progress is the caller's progress plus the fraction of the file consumed times
        /// percentagePerImportType; the ref progress value is read but not advanced here.
        /// </summary>
        public static List<Mark> ReadTurboWinMarkFile(string markFile, int majorVersion, int minorVersion, bool hasExtraData, UserLayer layertoUse, StreamWriter logStream, Action<double> ProgressHandler, double percentagePerImportType, ref double progress)
        {
            _sourceFolder = Path.GetDirectoryName(markFile);
            List<Mark> marks = new List<Mark>();
            using (FileStream stream = System.IO.File.OpenRead(markFile))
            {
                long length = stream.Length;
                BinaryReader binaryReader = new BinaryReader(stream);
                Mark readMark;
                // MarshalInput returns false only when fewer bytes than a full record remain, so a
                // trailing partial record ends the loop; undecodable records return true with a
                // null mark and reading continues.
                while (MarshalInput(binaryReader, majorVersion, minorVersion, hasExtraData, layertoUse, logStream, out readMark))
                {
                    long position = stream.Position;
                    // Null marks and marks whose Name is flagged deleted are dropped, and progress
                    // is still reported for them.
                    if (markIsValid(readMark))
                    {
                        marks.Add(readMark);
                    }
                    // Example: stream at 500 of 1000 bytes, progress 0.5 and
                    // percentagePerImportType 0.25 report 0.5 + 0.5 × 0.25 = 0.625.
                    double currentProgress = (double)position / length;
                    ProgressHandler(progress + currentProgress * percentagePerImportType);
                }

                return marks;
            }
        }

        static bool markIsValid(Mark mark)
        {
            if (mark == null)
            {
                return false;
            }
            if (TurboWinTools.IsDeletedObject(mark.Name))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns true whenever a full record was read, even when no Mark results; readMark is
        /// then null.
        /// </summary>
        static bool MarshalInput(BinaryReader binaryReader, int majorVersion, int minorVersion, bool hasExtraData, UserLayer layertoUse, StreamWriter logStream, out Mark readMark)
        {
            MarkStructure markStructure = new MarkStructure();
            readMark = null;
            // ReadBytes returns fewer bytes at end of stream, which the length check below uses as
            // the stop signal.
            byte[] buffer = binaryReader.ReadBytes(Marshal.SizeOf(markStructure));
            if (buffer.Length == Marshal.SizeOf(markStructure))
            {
                // The bytes are copied to unmanaged memory so PtrToStructure can apply the
                // struct's marshalling layout, and the block is freed right after.
                IntPtr i = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, i, buffer.Length);
                markStructure = (MarkStructure)Marshal.PtrToStructure(i, typeof(MarkStructure));
                Marshal.FreeHGlobal(i);
                try
                {
                    bool isOk = false;
                    DateTime CreationDate = TurboWinTools.GetDateFromTurboWinDateTime(markStructure.Date, markStructure.Time, out isOk);

                    Position position = new Position();

                    double DesiredLatitude;
                    double DesiredLongitude;
                    // The TurboFloat48 decode is tried first; the Turbo Pascal real decode is used
                    // only when the first result fails CheckInRange.
                    ConvertTurboToDecimal(markStructure, out DesiredLatitude, out DesiredLongitude);
                    if (CheckInRange(DesiredLatitude, DesiredLongitude))
                    {
                        position.latitude = DesiredLatitude;
                        position.longitude = DesiredLongitude;
                    }
                    else
                    {
                        ConvertNoNTurboToDecimal(markStructure, out DesiredLatitude, out DesiredLongitude);
                        if (CheckInRange(DesiredLatitude, DesiredLongitude))
                        {
                            position.latitude = DesiredLatitude;
                            position.longitude = DesiredLongitude;
                        }
                    }

                    // A mark is built only when the chosen latitude is positive; otherwise
                    // readMark stays null and markIsValid discards the record.
                    if (position.latitude > 0)
                    {
                        readMark = new Mark(position, layertoUse);
                        // The note file name is derived from the record's Name; an existing note
                        // beside the mark file becomes the Comment, otherwise the Name string
                        // does.
                        string noteFilename=TurboWinTools.GetMarkNoteFileNameFromMarkName(markStructure.Name, markStructure.NameLength);
                        if(!string.IsNullOrEmpty(noteFilename))
                        {
                            noteFilename=Path.Combine(_sourceFolder,noteFilename);
                        }
                        if(!string.IsNullOrEmpty(noteFilename) && System.IO.File.Exists(noteFilename))
                        {
                            readMark.Comment=System.IO.File.ReadAllText(noteFilename);
                        }
                        else
                        {
                            readMark.Comment=TurboWinTools.GetStringFromTurboWinString(markStructure.Name,markStructure.NameLength);
                        }
                        // The Mark's Name comes from the record's Comment field, while the Mark's
                        // Comment came from the record's Name field or its note file.
                        readMark.Name = TurboWinTools.GetStringFromTurboWinString(markStructure.Comment, markStructure.CommentLength);
                        readMark.Color = markStructure.Color;
                        readMark.MarkType = markStructure.Symbol;
                        readMark.CreationDate = CreationDate;
                        readMark.LastModificationDate = CreationDate;
                        readMark.Altitude=6;
                    }
                    
                }
                catch(Exception exc)
                {
                    // The error is logged and true is returned, so the caller moves on to the next
                    // record.
                    logStream.WriteLine("Error reading mark: " + exc.Message);
                    return true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Decodes both coordinates as Turbo Pascal 6-byte reals and flips the longitude's sign.
        /// </summary>
        private static void ConvertNoNTurboToDecimal(MarkStructure markStructure, out double latitude, out double longitude)
        {
            latitude = TurboWinTools.TurboPascalRealToDouble(markStructure.Latitude);
            longitude = -TurboWinTools.TurboPascalRealToDouble(markStructure.Longitude);
        }

        /// <summary>
        /// Both outputs start at 0 and are filled by GetLatLonFromTurboLatLon through ref.
        /// </summary>
        private static void ConvertTurboToDecimal(MarkStructure markStructure, out double latitude, out double longitude)
        {
            latitude = 0;
            longitude = 0;
            TurboWinTools.TurboFloat48 TurboLat = new TurboWinTools.TurboFloat48(markStructure.Latitude);
            TurboWinTools.TurboFloat48 TurboLon = new TurboWinTools.TurboFloat48(markStructure.Longitude);

            TurboWinTools.GetLatLonFromTurboLatLon(TurboLat, TurboLon, 
                ref latitude, ref longitude);
        }

        /// <summary>
        /// Bounds are inclusive and NaN fails: longitude -180 passes, 180.1 fails, latitude 90
        /// passes.
        /// </summary>
        private static bool CheckInRange(double latitude, double longitude)
        {
            if (double.IsNaN(longitude) || Math.Abs(longitude) > 180)
            {
                return false;
            }

            if (double.IsNaN(latitude) || Math.Abs(latitude) > 90)
            {  
                return false;
            }

            return true;
        }
    }
}
