// A plain stand-in of the Google.Apis.Calendar.v3 package (not served by any registry). The Google
// Calendar server is not reachable from here: every request fails as a request that cannot connect
// does. The data classes carry the fields this program reads and writes. Only called members are here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Services;

namespace Google.Apis.Calendar.v3
{
    public class CalendarService : IDisposable
    {
        public static class Scope
        {
            public const string CalendarEvents = "https://www.googleapis.com/auth/calendar.events";
        }

        public CalendarService()
            : this(new BaseClientService.Initializer())
        {
        }

        public CalendarService(BaseClientService.Initializer initializer)
        {
            Initializer = initializer;
            Events = new EventsResource();
            Calendars = new CalendarsResource();
        }

        internal BaseClientService.Initializer Initializer { get; }

        public EventsResource Events { get; }

        public CalendarsResource Calendars { get; }

        /// <summary>
        /// Does nothing here, whereas the library's service disposes the HTTP client it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A request that fails: the Google Calendar server cannot be reached from here.</summary>
    public abstract class CalendarRequest<TResponse>
    {
        private static HttpRequestException Unreachable() => new HttpRequestException("The Google Calendar server (www.googleapis.com) cannot be reached.");

        /// <summary>
        /// Throws HttpRequestException without sending anything. The library's Execute sends the
        /// request to the Calendar API and returns the parsed response.
        /// </summary>
        public TResponse Execute() => throw Unreachable();

        public Task<TResponse> ExecuteAsync() => ExecuteAsync(CancellationToken.None);

        /// <summary>
        /// Returns a task that has already failed with the same exception, so awaiting it throws
        /// and the token is never looked at. The library sends the request and honours the token.
        /// </summary>
        public Task<TResponse> ExecuteAsync(CancellationToken cancellationToken)
        {
            var failed = new TaskCompletionSource<TResponse>();
            failed.SetException(Unreachable());
            return failed.Task;
        }
    }

    public class EventsResource
    {
        internal EventsResource()
        {
        }

        public ListRequest List(string calendarId) => new ListRequest(calendarId);

        public InsertRequest Insert(Data.Event body, string calendarId) => new InsertRequest(body, calendarId);

        public DeleteRequest Delete(string calendarId, string eventId) => new DeleteRequest(calendarId, eventId);

        public PatchRequest Patch(Data.Event body, string calendarId, string eventId) => new PatchRequest(body, calendarId, eventId);

        public class ListRequest : CalendarRequest<Data.Events>
        {
            public enum OrderByEnum
            {
                StartTime = 0,
                Updated = 1
            }

            public ListRequest(string calendarId)
            {
                CalendarId = calendarId;
            }

            public string CalendarId { get; }
            public DateTimeOffset? TimeMinDateTimeOffset { get; set; }
            public DateTimeOffset? TimeMaxDateTimeOffset { get; set; }
            public string TimeZone { get; set; }
            public bool? ShowDeleted { get; set; }
            public bool? SingleEvents { get; set; }
            public int? MaxResults { get; set; }
            public OrderByEnum? OrderBy { get; set; }
            public string PageToken { get; set; }
            public string Q { get; set; }
        }

        public class InsertRequest : CalendarRequest<Data.Event>
        {
            public InsertRequest(Data.Event body, string calendarId)
            {
                Body = body;
                CalendarId = calendarId;
            }

            public Data.Event Body { get; }
            public string CalendarId { get; }
            public int? SupportsAttachments { get; set; }
        }

        public class DeleteRequest : CalendarRequest<string>
        {
            public DeleteRequest(string calendarId, string eventId)
            {
                CalendarId = calendarId;
                EventId = eventId;
            }

            public string CalendarId { get; }
            public string EventId { get; }
        }

        public class PatchRequest : CalendarRequest<Data.Event>
        {
            public PatchRequest(Data.Event body, string calendarId, string eventId)
            {
                Body = body;
                CalendarId = calendarId;
                EventId = eventId;
            }

            public Data.Event Body { get; }
            public string CalendarId { get; }
            public string EventId { get; }
        }
    }

    public class CalendarsResource
    {
        internal CalendarsResource()
        {
        }

        public GetRequest Get(string calendarId) => new GetRequest(calendarId);

        public class GetRequest : CalendarRequest<Data.Calendar>
        {
            public GetRequest(string calendarId)
            {
                CalendarId = calendarId;
            }

            public string CalendarId { get; }
        }
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    public class Calendar
    {
        public string Id { get; set; }
        public string Summary { get; set; }
        public string TimeZone { get; set; }
    }

    public class EventDateTime
    {
        public string Date { get; set; }
        public DateTimeOffset? DateTimeDateTimeOffset { get; set; }
        public string TimeZone { get; set; }
    }

    public class EventAttachment
    {
        public string FileUrl { get; set; }
        public string FileId { get; set; }
        public string Title { get; set; }
        public string MimeType { get; set; }
        public string IconLink { get; set; }
    }

    public class Event
    {
        public string Id { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Visibility { get; set; }
        public string Status { get; set; }
        public string HtmlLink { get; set; }
        public string RecurringEventId { get; set; }
        public EventDateTime Start { get; set; }
        public EventDateTime End { get; set; }
        public IList<EventAttachment> Attachments { get; set; }
        public IList<string> Recurrence { get; set; }
    }

    public class Events
    {
        public IList<Event> Items { get; set; }
        public string NextPageToken { get; set; }
        public string Summary { get; set; }
        public string TimeZone { get; set; }
    }
}
