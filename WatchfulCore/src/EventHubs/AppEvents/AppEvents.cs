/*
 * Declares the application's event messages as records deriving from BaseAppEvent, some carrying
 * data such as a title and message, a date or a user state. The three reader events share
 * DataStreamReaderChangedEvent as their base.
 */
using WatchfulModels;

namespace WatchfulCore.EventHubs.AppEvents;

public record CancelUserSensitiveServicesEvent : BaseAppEvent;

public record CriticalMessageEvent(string Title, string Message) : BaseAppEvent;

public record CurrentDayChangedEvent(DateTime NewDateTime) : BaseAppEvent;

public record DataReaderConnectionStatusChanged(DataInput.Stream.DataStreamReader Reader) : DataStreamReaderChangedEvent;

public record DataStreamReaderAddedEvent(DataInput.Stream.DataStreamReader Reader) : DataStreamReaderChangedEvent;

/// <summary>
/// Common base for the added, removed and connection-status reader events, so code can test for
/// this one type to catch all three.
/// </summary>
public record DataStreamReaderChangedEvent : BaseAppEvent;

public record DataStreamReaderRemovedEvent(DataInput.Stream.DataStreamReader Reader) : DataStreamReaderChangedEvent;

public record LoggedInStatusChangedEvent(UserState UserState) : BaseAppEvent;

public record MapPopupCloseRequestEvent : BaseAppEvent;
