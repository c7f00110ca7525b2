/*
 * Serialises a project into fixed-width binary records held in memory streams: a folder record,
 * 71-byte point marks, and 95-byte line or area headers paired with a second stream of packed
 * 4-byte coordinate entries. The public Create methods walk the project's collections and hand
 * each item to a record builder. They write the results in order and rewind the streams to
 * position 0 before returning them. Line and area builders share one LineFill object, whose
 * running index tells each header where its coordinates start in the fill stream, so the order in
 * which items are written fixes those offsets. Each header also stores a bounding box, and each
 * fill entry stores a coordinate as two 16-bit fractions of that box.
 */
using NetTopologySuite.Geometries;
using System;
using System.IO;
using System.Linq;
using WatchfulCore.Reports.Sodena;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;
using static WatchfulCore.Reports.Sodena.TurboWinTools;

namespace WatchfulCore.Reports
{

	public class SODENA
	{
		/// <summary>
		/// Returns a stream holding a single 109-byte folder record whose name joins a fixed
		/// prefix, the project Id and the modified date as two-digit month and four-digit year
		/// separated by underscores.
		/// </summary>
		public static MemoryStream CreateFolder(WatchfulModels.Project project)
		{
			MemoryStream stream = new MemoryStream();
			string name = "QUARIBEX_" + project.Id.ToString() + "_" +project.ModifiedDate.ToString("MM_yyyy");
			byte[] folderRecord = Folder(name, project.Description);
			stream.Write(folderRecord);
			// Rewound so the caller reads from the start; without it a read would begin at the end
			// and return nothing.
			stream.Position = 0;
			return stream;
		}
		/// <summary>
		/// Writes one 71-byte mark record per coordinate of every project point into a single
		/// stream; a point with null geometry adds nothing, and a multi-coordinate geometry adds
		/// several records sharing that point's name and style.
		/// </summary>
		public static MemoryStream CreateMarq(WatchfulModels.Project project)
		{
			MemoryStream stream = new MemoryStream();
			int pointNumber = 1;
			// Captured once so every mark in the stream carries the same timestamp.
			DateTime now = DateTime.UtcNow;
			foreach (var point in project.ProjectPoints)
			{
				PointsList(point, stream, pointNumber, now);
				pointNumber++;
			}
			stream.Position = 0;
			return stream;
		}
		/// <summary>
		/// Returns a header stream and a fill stream. Survey lines come first, then guard areas,
		/// each adding one 95-byte header whose start index counts the coordinates earlier items
		/// already wrote to the fill stream. An item with null geometry still adds a zeroed 95-byte
		/// header but no fill entries, and does not advance the index.
		/// </summary>
		public static (MemoryStream, MemoryStream) CreatePlan(WatchfulModels.Project project)
		{
			MemoryStream stream = new MemoryStream();
			// One LineFill shared across both loops so the index keeps running from lines into
			// guard areas.
			LineFill fil = new LineFill();
			foreach (SurveyLine line in project.SurveyLines) {
				stream.Write(LinePoints(line, ref fil));
			}
			foreach (GuardArea line in project.GuardAreas)
			{
				stream.Write(GuardAreaPoints(line, ref fil));
			}
			stream.Position = 0;
			fil.memStream.Position = 0;
			return (stream, fil.memStream);
		}
		/// <summary>
		/// Same two-stream output as CreatePlan but for zones: boundary areas, then guard outer
		/// buffers, then guard inner buffers, with the index running across all three passes.
		/// Unlike CreatePlan, items whose geometry is null are skipped and add no header.
		/// </summary>
		public static (MemoryStream, MemoryStream) CreateZone(WatchfulModels.Project project)
		{
			MemoryStream stream = new MemoryStream();
			LineFill fil = new LineFill();
			foreach (BoundaryArea zone in project.BoundaryAreas)
			{
				if (zone.Geometry != null)
				{
					// These three values go straight into header bytes 53, 52 and 54 (colour,
					// padding, line type); each pass uses its own colour, and only the inner
					// buffer pass sets a non-zero padding byte.
					int colour_type = 58;
					int padding_type = 0;
					int line_type = 0;
					stream.Write(BoundaryZone(zone, ref fil, colour_type, padding_type, line_type));
				}
			}
			foreach (GuardArea zone in project.GuardAreas)
			{
				if (zone.OuterBufferZone != null)
				{
					int colour_type = 60;
					int padding_type = 0;
					int line_type = 0;
					stream.Write(GuardAreaZone(zone.OuterBufferZone, zone,ref fil, colour_type, padding_type, line_type));
				}
			}
			// A separate loop, so all outer buffers come before any inner buffer in both streams
			// and their fill offsets follow that order.
			foreach (GuardArea zone in project.GuardAreas)
			{
				if (zone.InnerBufferZone != null)
				{
					int colour_type = 62;
					int padding_type = 7;
					int line_type = 0;
					stream.Write(GuardAreaZone(zone.InnerBufferZone, zone, ref fil, colour_type, padding_type, line_type));
				}
			}
			stream.Position = 0;
			fil.memStream.Position = 0;
			return (stream, fil.memStream);
		}
		/// <summary>
		/// Builds a 95-byte header for a survey line and appends its coordinates to fil.memStream.
		/// Layout: name length at 0 and name at 1-10, description length at 11 and text at 12-51, a
		/// fixed 60 at 52, colour at 53, line type at 54, start time and date at 55 and 57, end
		/// time and date at 59 and 61, six-byte west, east, north and south bounds at 63, 69, 75
		/// and 81, then start index at 87, valid count at 91 and total count at 93, with 89-90 left
		/// zero.
		/// </summary>
		private static byte[] LinePoints(SurveyLine line, ref LineFill fil)
		{
			byte[] pointArray = new byte[95];
			if (line.Geometry != null) {
				Coordinate[] coord = line.Geometry.Coordinates.ToArray();
				// Both counts are the full coordinate count; nothing here marks a point as
				// invalid.
				fil.totalPoints = coord.Length;
				fil.validPoints = coord.Length;
				BoundingBox bounds = GetBoundingBox(line.Geometry);
				// Runs while fil.index still holds this item's start, so the index captured below
				// points at the first entry written here.
				GetFilArray(coord, bounds,ref fil);
				// Relies on OfMaxBytes keeping the UTF-8 text within 10 bytes; a longer result
				// would overlap the fields that follow.
				byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(line.Name, 10));
				byte len1 = (byte)bName.Length;
				byte[] bDesc = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(line.Description, 40));
				byte len2 = (byte)bDesc.Length;
				byte[] padding = { 60 };

				byte colour = GetLineColour(line.Color);
				// Survey lines always pass the constant 2 through GetLineType, whatever the line
				// itself holds.
				byte type = GetLineType(2);

				// The header's validity runs from now until one day later, each split into the
				// date (Item1) and time (Item2) values from GetTurboWinDateTimeFromDate; UtcNow is
				// read separately for start and end and again for every record.
				var start = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow);
				var end = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow.AddDays(1));
				var startTime = BitConverter.GetBytes(start.Item2);
				var startDate = BitConverter.GetBytes(start.Item1);
				var endTime = BitConverter.GetBytes(end.Item2);
				var endDate = BitConverter.GetBytes(end.Item1);
				var west = bounds.R48West.GetBytes();
				var east = bounds.R48East.GetBytes();
				var north = bounds.R48North.GetBytes();
				var south = bounds.R48South.GetBytes();
				// Int16 casts are unchecked by default, so an index or count above 32767 wraps;
				// for example a running index of 40000 is stored as -25536.
				byte[] i = BitConverter.GetBytes((Int16)fil.index);
				byte[] v = BitConverter.GetBytes((Int16)fil.validPoints);
				byte[] n = BitConverter.GetBytes((Int16)fil.totalPoints);
				// Advanced after capturing i, so the next header starts where this item's fill
				// entries end; lines of 5 and 3 points get start indexes 0 and 5, and the next
				// item gets 8.
				fil.index += fil.totalPoints;
				pointArray[0] = len1;
				bName.CopyTo(pointArray, 1);
				pointArray[11] = len2;
				bDesc.CopyTo(pointArray, 12);
				padding.CopyTo(pointArray, 52);
				pointArray[53] = colour;
				pointArray[54] = type;
				startTime.CopyTo(pointArray, 55);
				startDate.CopyTo(pointArray, 57);
				endTime.CopyTo(pointArray, 59);
				endDate.CopyTo(pointArray, 61);
				west.CopyTo(pointArray, 63);
				east.CopyTo(pointArray, 69);
				north.CopyTo(pointArray, 75);
				south.CopyTo(pointArray, 81);
				i.CopyTo(pointArray, 87);
				v.CopyTo(pointArray,91);
				n.CopyTo(pointArray, 93);
			}
			return pointArray;
		}
		/// <summary>
		/// Same layout as LinePoints, but the line type byte comes from the guard area's own Type,
		/// and colour from its Color through GetLineColour.
		/// </summary>
		private static byte[] GuardAreaPoints(GuardArea line, ref LineFill fil)
		{
			byte[] pointArray = new byte[95];
			if (line.Geometry != null)
			{
				Coordinate[] coord = line.Geometry.Coordinates.ToArray();
				fil.totalPoints = coord.Length;
				fil.validPoints = coord.Length;
				BoundingBox bounds = GetBoundingBox(line.Geometry);
				GetFilArray(coord, bounds, ref fil);
				byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(line.Name, 10));
				byte len1 = (byte)bName.Length;
				byte[] bDesc = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(line.Description,40));
				byte len2 = (byte)bDesc.Length;
				byte[] padding = { 60 };

				byte colour = GetLineColour(line.Color);
				byte type = GetLineType(line.Type);

				var start = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow);
				var end = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow.AddDays(1));
				var startTime = BitConverter.GetBytes(start.Item2);
				var startDate = BitConverter.GetBytes(start.Item1);
				var endTime = BitConverter.GetBytes(end.Item2);
				var endDate = BitConverter.GetBytes(end.Item1);
				var west = bounds.R48West.GetBytes();
				var east = bounds.R48East.GetBytes();
				var north = bounds.R48North.GetBytes();
				var south = bounds.R48South.GetBytes();
				byte[] i = BitConverter.GetBytes((Int16)fil.index);
				byte[] v = BitConverter.GetBytes((Int16)fil.validPoints);
				byte[] n = BitConverter.GetBytes((Int16)fil.totalPoints);
				fil.index += fil.totalPoints;
				pointArray[0] = len1;
				bName.CopyTo(pointArray, 1);
				pointArray[11] = len2;
				bDesc.CopyTo(pointArray, 12);
				padding.CopyTo(pointArray, 52);
				pointArray[53] = colour;
				pointArray[54] = type;
				startTime.CopyTo(pointArray, 55);
				startDate.CopyTo(pointArray, 57);
				endTime.CopyTo(pointArray, 59);
				endDate.CopyTo(pointArray, 61);
				west.CopyTo(pointArray, 63);
				east.CopyTo(pointArray, 69);
				north.CopyTo(pointArray, 75);
				south.CopyTo(pointArray, 81);
				i.CopyTo(pointArray, 87);
				v.CopyTo(pointArray, 91);
				n.CopyTo(pointArray, 93);
			}
			return pointArray;
		}
		/// <summary>
		/// Header for one buffer geometry of a guard area: coordinates and bounds come from the
		/// buffer geometry passed in, while name and description come from the guard area. The
		/// padding, colour and type bytes are written straight from the caller's values instead of
		/// the fixed 60 and the lookup helpers.
		/// </summary>
		private static byte[] GuardAreaZone(Geometry line, GuardArea zone, ref LineFill fil, int colour_type, int padding_type, int line_type)
		{
			byte[] pointArray = new byte[95];
			if (line != null)
			{
				Coordinate[] coord = line.Coordinates.ToArray();
				fil.totalPoints = coord.Length;
				fil.validPoints = coord.Length;
				BoundingBox bounds = GetBoundingBox(line);
				GetFilArray(coord, bounds, ref fil);
				byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(zone.Name, 10));
				byte len1 = (byte)bName.Length;
				byte[] bDesc = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(zone.Description, 40));
				byte len2 = (byte)bDesc.Length;

				// These casts keep only the low eight bits, so a caller value above 255 would be
				// stored modulo 256.
				byte padding = (byte)padding_type;
				byte colour = (byte)colour_type;
				byte type = (byte)line_type;

				var start = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow);
				var end = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow.AddDays(1));
				var startTime = BitConverter.GetBytes(start.Item2);
				var startDate = BitConverter.GetBytes(start.Item1);
				var endTime = BitConverter.GetBytes(end.Item2);
				var endDate = BitConverter.GetBytes(end.Item1);
				var west = bounds.R48West.GetBytes();
				var east = bounds.R48East.GetBytes();
				var north = bounds.R48North.GetBytes();
				var south = bounds.R48South.GetBytes();
				byte[] i = BitConverter.GetBytes((Int16)fil.index);
				byte[] v = BitConverter.GetBytes((Int16)fil.validPoints);
				byte[] n = BitConverter.GetBytes((Int16)fil.totalPoints);
				fil.index += fil.totalPoints;
				pointArray[0] = len1;
				bName.CopyTo(pointArray, 1);
				pointArray[11] = len2;
				bDesc.CopyTo(pointArray, 12);
				pointArray[52] = padding;
				pointArray[53] = colour;
				pointArray[54] = type;
				startTime.CopyTo(pointArray, 55);
				startDate.CopyTo(pointArray, 57);
				endTime.CopyTo(pointArray, 59);
				endDate.CopyTo(pointArray, 61);
				west.CopyTo(pointArray, 63);
				east.CopyTo(pointArray, 69);
				north.CopyTo(pointArray, 75);
				south.CopyTo(pointArray, 81);
				i.CopyTo(pointArray, 87);
				v.CopyTo(pointArray, 91);
				n.CopyTo(pointArray, 93);
			}
			return pointArray;
		}
		/// <summary>
		/// Header for a boundary area with the same layout as GuardAreaZone, except that geometry,
		/// name and description all come from the area itself.
		/// </summary>
		private static byte[] BoundaryZone(BoundaryArea zone,ref LineFill fil, int colour_type, int padding_type,int line_type)
		{
			byte[] pointArray = new byte[95];
			if (zone.Geometry != null)
			{
				Coordinate[] coord = zone.Geometry.Coordinates.ToArray();
				fil.totalPoints = coord.Length;
				fil.validPoints = coord.Length;
				BoundingBox bounds = GetBoundingBox(zone.Geometry);
				GetFilArray(coord, bounds, ref fil);
				byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(zone.Name, 10));
				byte len1 = (byte)bName.Length;
				byte[] bDesc = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(zone.Description, 40));
				byte len2 = (byte)bDesc.Length;

				byte padding = (byte)padding_type;
				byte colour = (byte)colour_type;
				byte type = (byte)line_type;

				var start = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow);
				var end = TurboWinTools.GetTurboWinDateTimeFromDate(DateTime.UtcNow.AddDays(1));
				var startTime = BitConverter.GetBytes(start.Item2);
				var startDate = BitConverter.GetBytes(start.Item1);
				var endTime = BitConverter.GetBytes(end.Item2);
				var endDate = BitConverter.GetBytes(end.Item1);
				var west = bounds.R48West.GetBytes();
				var east = bounds.R48East.GetBytes();
				var north = bounds.R48North.GetBytes();
				var south = bounds.R48South.GetBytes();
				byte[] i = BitConverter.GetBytes((Int16)fil.index);
				byte[] v = BitConverter.GetBytes((Int16)fil.validPoints);
				byte[] n = BitConverter.GetBytes((Int16)fil.totalPoints);
				fil.index += fil.totalPoints;
				pointArray[0] = len1;
				bName.CopyTo(pointArray, 1);
				pointArray[11] = len2;
				bDesc.CopyTo(pointArray, 12);
				pointArray[52] = padding;
				pointArray[53] = colour;
				pointArray[54] = type;
				startTime.CopyTo(pointArray, 55);
				startDate.CopyTo(pointArray, 57);
				endTime.CopyTo(pointArray, 59);
				endDate.CopyTo(pointArray, 61);
				west.CopyTo(pointArray, 63);
				east.CopyTo(pointArray, 69);
				north.CopyTo(pointArray, 75);
				south.CopyTo(pointArray, 81);
				i.CopyTo(pointArray, 87);
				v.CopyTo(pointArray, 91);
				n.CopyTo(pointArray, 93);
			}
			return pointArray;
		}
		/// <summary>
		/// Appends one mark per coordinate to the caller's stream and returns that same stream, so
		/// CreateMarq accumulates every point into one buffer.
		/// </summary>
		public static MemoryStream PointsList(ProjectPoint point, MemoryStream ms, int pointNumber, DateTime datetime)
		{
			if(point.Geometry != null)
			{
				Coordinate[] coord = point.Geometry.Coordinates.ToArray();
				foreach(var c in coord)
				{
					// Y is passed as latitude and X as longitude, the same order GetBoundingBox
					// uses.
					GetTurboLatLonFromLatLon(c.Y, c.X, out var lat, out var lon);
					ms.Write(PointArray(lat, lon, point.Name, point.Description, point.Color, point.Type,datetime));
				}
				
			}
			
			return ms;
		}

		/// <summary>
		/// Builds a 71-byte mark: name length at 0 and up to 10 name bytes at 1, description length
		/// at 11 and up to 39 bytes at 12, colour at 51, mark type at 52, time at 53, date at 55, a
		/// two-byte id left zero at 57, then six-byte latitude at 59 and longitude at 65, ending
		/// exactly at byte 70.
		/// </summary>
		private static byte[] PointArray(TurboFloat48 lat,TurboFloat48 lng,string name, string description, int colourIn, int typeIn, DateTime datetime )
		{
			byte[] marq = new byte[71];
			
			byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(name, 10));
			byte len1 = (byte)bName.Length;
			// The 39-byte limit makes the description span 12-50, stopping right before colour at
			// 51.
			byte[] bName2 = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(description, 39));
			byte len2 = (byte)bName2.Length;

			byte type = GetMarkType(typeIn);
			byte colour = GetPointColour(colourIn);

			var timestamp = TurboWinTools.GetTurboWinDateTimeFromDate(datetime);
			var time = BitConverter.GetBytes(timestamp.Item2);
			var date = BitConverter.GetBytes(timestamp.Item1);
			byte[] id = new byte[2];
			byte[] latB = lat.GetBytes();
			byte[] lonB = lng.GetBytes();
			marq[0] = len1;
			bName.CopyTo(marq, 1); ;
			marq[11] = len2;
			bName2.CopyTo(marq, 12);
			marq[51] = colour;
			marq[52] = type;
			time.CopyTo(marq, 53);
			date.CopyTo(marq, 55);
			id.CopyTo(marq, 57);
			latB.CopyTo(marq, 59);
			lonB.CopyTo(marq, 65);
			
			return marq;
		}
		
		/// <summary>
		/// Builds the 109-byte folder record: bytes 0-2 end up as 06 00 00, the length byte sits at
		/// 4, up to 50 name bytes start at 5, and the same six-byte time block is repeated at 85,
		/// 91, 97 and 103, the last copy ending at byte 108.
		/// </summary>
		private static byte[] Folder(string name, string description)
		{
			byte[] folder = new byte[109];
			byte[] marqIndicator = { 0x06, 0x00 };
			byte[] padding = { 0x00,0x00 }; 
			byte[] bName = System.Text.Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(name, 50));
			byte len1 = (byte)name.Length;
			byte[] time = { 0x9E, 0x00,0x00,0x28,0x6B,0xEE };
			marqIndicator.CopyTo(folder, 0);
			// Written after marqIndicator, so it overlaps bytes 1-2; byte 1 was already zero, so
			// the net result stays 06 00 00.
			padding.CopyTo(folder, 1);
			folder[4] = len1;
			bName.CopyTo(folder, 5);
			time.CopyTo(folder, 85);
			time.CopyTo(folder, 91);
			time.CopyTo(folder, 97);
			time.CopyTo(folder, 103);
			return folder;
		}
		/// <summary>
		/// Running state shared by every header built in one Create call: index is the fill-stream
		/// position, counted in coordinate entries, where the next item starts; validPoints and
		/// totalPoints hold the current item's counts; memStream collects all 4-byte fill entries.
		/// </summary>
		internal class LineFill
		{
			public int index { get; set; } = 0;
			public int validPoints { get; set; } = 0;
			public int totalPoints { get; set; } = 0;
			public MemoryStream memStream { get;set; } = new MemoryStream();
		}
		/// <summary>
		/// Takes the min and max of Y and X as south, north, west and east, then converts the
		/// north-west and south-east corners to six-byte TurboFloat48 values for the header; a
		/// geometry with no coordinates makes Max throw.
		/// </summary>
		private static BoundingBox GetBoundingBox(Geometry line)
		{
			BoundingBox bounds = new BoundingBox();
			bounds.North = line.Coordinates.Max(p => p.Y);
			bounds.South = line.Coordinates.Min(p => p.Y);
			bounds.East = line.Coordinates.Max(p => p.X);
			bounds.West = line.Coordinates.Min(p => p.X);
			
			// Placeholders only; the out arguments below overwrite them.
			TurboFloat48 south48 = new TurboFloat48(0);
			TurboFloat48 east48 = new TurboFloat48(0);
			TurboFloat48 north48 = new TurboFloat48(0);
			TurboFloat48 west48 = new TurboFloat48(0);

			GetTurboLatLonFromLatLon(bounds.North, bounds.West, out north48, out west48);
			bounds.R48North = north48;
			bounds.R48West = west48;

			GetTurboLatLonFromLatLon(bounds.South, bounds.East, out south48, out east48);
			bounds.R48East = east48;
			bounds.R48South = south48;

			return bounds;
		}
		/// <summary>
		/// Writes one 4-byte entry per coordinate: the latitude fraction as a 16-bit word at bytes
		/// 0-1 and the longitude fraction at bytes 2-3, each scaled to 0-65535 across the bounding
		/// box.
		/// </summary>
		private static void GetFilArray(Coordinate[] coordinates, BoundingBox bounds,ref LineFill fil)
		{
			foreach(var coord in coordinates)
			{
				
				// Fractions run 0 at the south edge to 1 at the north edge. For example, with
				// South 50, North 51 and Y 50.25, the fraction is 0.25 and 65535 * 0.25 = 16383.75
				// truncates to 16383. If every point shares one latitude, DeltaLat is zero and the
				// fraction is taken as 0.
				var lat = bounds.DeltaLat() == 0 ? 0 : (coord.Y - bounds.South)/bounds.DeltaLat();
				var latInt = (Int32)(65535 * lat);
				// DeltaLon is West minus East, so this fraction is 0 at the east edge and 1 at the
				// west edge: with East 2, West 1 and X 1.5 it is (1.5-2)/(1-2) = 0.5, giving
				// 32767.
				var lon = bounds.DeltaLon() == 0 ? 0 : (coord.X - bounds.East) /bounds.DeltaLon();
				var lonInt = (Int32)(65535 * lon);
				byte[] cBytes = new byte[4];
				// latBytes holds the longitude word and goes to bytes 2-3, while lonBytes holds
				// the latitude word and goes to 0-1. The Int16 cast keeps the low 16 bits, so
				// 65535 becomes -1 and is still written as FF FF.
				byte[] latBytes = BitConverter.GetBytes((Int16)lonInt);
				byte[] lonBytes = BitConverter.GetBytes((Int16)latInt);
				latBytes.CopyTo(cBytes, 2);
				lonBytes.CopyTo(cBytes, 0);
				fil.memStream.Write(cBytes);
			}
		}
		/// <summary>
		/// Maps a ColourEnum value to a code from 0 to 7; unmatched values give 0, the same as
		/// Black.
		/// </summary>
		private static byte GetAreaType(int colour)
		{
			byte type = (byte)0;
			switch (colour)
			{
				case (int)ColourEnum.Black:
					type = 0;
					break;
				case (int)ColourEnum.Magenta:
					type = 1;
					break;
				case (int)ColourEnum.Green:
					type = 2;
					break;
				case (int)ColourEnum.Red:
					type = 3;
					break;
				case (int)ColourEnum.White:
					type = 4;
					break;
				case (int)ColourEnum.Aqua:
					type = 5;
					break;
				case (int)ColourEnum.Yellow:
					type = 6;
					break;
				case (int)ColourEnum.Blue:
					type = 7;
					break;
				default:
					break;
			}
			return type;
		}
		/// <summary>
		/// Only Solid and Dashed are matched; any other value yields 0.
		/// </summary>
		private static byte GetLineType(int colour)
		{
			byte type = 0x00;
			switch (colour)
			{
				case (int)grabshipEnum.Solid:
					type = (byte)globalLineEnum.SOLID;
					break;
				case (int)grabshipEnum.Dashed:
					type = (byte)globalLineEnum.DASHED;
					break;
				
				default:
					break;
			}
			return type;
		}
		/// <summary>
		/// Maps each grabship colour to the global colour of the same name; unmatched values fall
		/// back to BLACK.
		/// </summary>
		private static byte GetLineColour(int colour)
		{
			byte type = (byte)globalColorEnum.BLACK;
			switch (colour)
			{
				case (int)grabshipColorEnum.Red:
					type = (byte)globalColorEnum.RED;
					break;
				case (int)grabshipColorEnum.Blue:
					type = (byte)globalColorEnum.BLUE;
					break;
				case (int)grabshipColorEnum.Yellow:
					type = (byte)globalColorEnum.YELLOW;
					break;
				case (int)grabshipColorEnum.Green:
					type = (byte)globalColorEnum.GREEN;
					break;
				case (int)grabshipColorEnum.Ochre:
					type = (byte)globalColorEnum.OCHRE;
					break;
				case (int)grabshipColorEnum.Pink:
					type = (byte)globalColorEnum.PINK;
					break;
				case (int)grabshipColorEnum.Orange:
					type = (byte)globalColorEnum.ORANGE;
					break;
				case (int)grabshipColorEnum.Purple:
					type = (byte)globalColorEnum.PURPLE;
					break;
				case (int)grabshipColorEnum.White:
					type = (byte)globalColorEnum.WHITE;
					break;
				default:
					break;
			}
			return type;
		}
		/// <summary>
		/// Unlike GetLineColour, most inputs map to a different global colour (Red to PINK, Blue to
		/// PURPLE, Orange to RED and so on). Only Ochre and White keep their own name, and
		/// unmatched values give BLACK.
		/// </summary>
		private static byte GetPointColour(int colour)
		{
			byte type = (byte)globalColorEnum.BLACK;
			switch (colour)
			{
				case (int)grabshipColorEnum.Red:
					type = (byte)globalColorEnum.PINK;
					break;
				case (int)grabshipColorEnum.Blue:
					type = (byte)globalColorEnum.PURPLE;
					break;
				case (int)grabshipColorEnum.Yellow:
					type = (byte)globalColorEnum.GREEN;
					break;
				case (int)grabshipColorEnum.Green:
					type = (byte)globalColorEnum.BLUE;
					break;
				case (int)grabshipColorEnum.Ochre:
					type = (byte)globalColorEnum.OCHRE;
					break;
				case (int)grabshipColorEnum.Pink:
					type = (byte)globalColorEnum.ORANGE;
					break;
				case (int)grabshipColorEnum.Orange:
					type = (byte)globalColorEnum.RED;
					break;
				case (int)grabshipColorEnum.Purple:
					type = (byte)globalColorEnum.YELLOW;
					break;
				case (int)grabshipColorEnum.White:
					type = (byte)globalColorEnum.WHITE;
					break;
				default:
					break;
			}
			return type;
		}
		/// <summary>
		/// Maps each SODENAMarqEnum shape to its global marker; unmatched values fall back to
		/// CROSSSMALL, the same as Cross_Small.
		/// </summary>
		private static byte GetMarkType(int type)
		{
			byte mark = (byte)globalMarkerEnum.CROSSSMALL;
			switch (type)
			{
				case (int)SODENAMarqEnum.Cross_Large:
					mark = (byte)globalMarkerEnum.CROSSLARGE;
					break;
				case (int)SODENAMarqEnum.Cross_Small:
					mark = (byte)globalMarkerEnum.CROSSSMALL;
					break;
				case (int)SODENAMarqEnum.Ship_Large:
					mark = (byte)globalMarkerEnum.SHIP33M;
					break;
				case (int)SODENAMarqEnum.Ship_Small:
					mark = (byte)globalMarkerEnum.SHIP25M;
					break;
				case (int)SODENAMarqEnum.Dot_Large:
					mark = (byte)globalMarkerEnum.DOTLARGE;
					break;
				case (int)SODENAMarqEnum.Dot_Small:
					mark = (byte)globalMarkerEnum.DOTSMALL;
					break;
				case (int)SODENAMarqEnum.Circle_Large:
					mark = (byte)globalMarkerEnum.CIRCLELARGE;
					break;
				case (int)SODENAMarqEnum.Circle_Small:
					mark = (byte)globalMarkerEnum.CIRCLESMALL;
					break;
				default:
					break;
			}
			return mark;
		}
		/// <summary>
		/// Holds the raw degree extents and their TurboFloat48 forms; the R48 values are set only
		/// by GetBoundingBox.
		/// </summary>
		internal class BoundingBox
		{
			public double South { get; set; }
			public double North { get; set; }
			public double East { get; set; }
			public double West { get; set; }
			public TurboFloat48 R48South { get; set; }
			public TurboFloat48 R48North { get; set; }
			public TurboFloat48 R48East { get; set; }
			public TurboFloat48 R48West { get; set; }
			public double DeltaLat()
			{
				return this.North - this.South;
			}
			/// <summary>
			/// Measured from East toward West, so it is negative when West is the smaller
			/// longitude; GetFilArray divides by it and measures from East, so the fraction still
			/// runs 0 to 1.
			/// </summary>
			public double DeltaLon()
			{
				return this.West - this.East;
			}
		}
	}
	
}
