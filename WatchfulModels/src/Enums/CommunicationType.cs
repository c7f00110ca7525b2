namespace WatchfulModels.Enums;

/// <summary>
/// Listed in CommunicationTypeExtensions' order. Auto is the default before a type is chosen.
/// </summary>
public enum CommunicationType
{
  Radio,
  Phone,
  Messaging,
  Verbal,
  Auto
}
