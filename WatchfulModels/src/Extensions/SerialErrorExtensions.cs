/*
 * Gives readable explanations for System.IO.Ports.SerialError values and lists them. Each
 * GetDescription arm covers one named member; other values, including combinations of members,
 * return error text.
 */
using System.IO.Ports;

namespace WatchfulModels.Extensions;

public static class SerialErrorExtensions {
  public static string GetDescription(this SerialError serialError) => serialError switch {
    SerialError.Frame => "The hardware detected a framing error.",
    SerialError.Overrun => "A character-buffer overrun has occurred. The next character is lost.",
    SerialError.RXOver => "An input buffer overflow has occurred. There is either no room in the input buffer, or a character was received after the end-of-file (EOF) character.",
    SerialError.RXParity => "The hardware detected a parity error.",
    SerialError.TXFull => "The application tried to transmit a character, but the output buffer was full.",
    _ => $"Error: Incorrect {nameof(SerialError)} value",
  };

  /// <summary>
  /// Order follows Enum.GetValues, which sorts by underlying value, so TXFull comes last.
  /// </summary>
  public static List<string> GetDescriptionList() {
    return Enum.GetValues(typeof(SerialError))
      .Cast<SerialError>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
