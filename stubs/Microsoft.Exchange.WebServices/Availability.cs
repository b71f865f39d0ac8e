// Stand-in for the EWS Managed API: the free/busy request (GetUserAvailability) and its answer.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Only FreeBusy here; the EWS enum also has Suggestions and FreeBusyAndSuggestions.
    /// </summary>
    public enum AvailabilityData
    {
        FreeBusy
    }

    public enum LegacyFreeBusyStatus
    {
        Free,
        Tentative,
        Busy,
        OOF,
        WorkingElsewhere,
        NoData
    }

    public enum ServiceError
    {
        NoError,
        ErrorMailRecipientNotFound
    }

    public class AttendeeInfo
    {
        public AttendeeInfo(string smtpAddress)
        {
            SmtpAddress = smtpAddress;
        }

        public string SmtpAddress { get; }
    }

    public class TimeWindow
    {
        public TimeWindow(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    /// <summary>
    /// In EWS this list is a ServiceResponseCollection, and AttendeeAvailability there is a
    /// ServiceResponse.
    /// </summary>
    public class GetUserAvailabilityResults
    {
        /// <summary>
        /// One answer for each attendee asked for, in their order.
        /// </summary>
        public Collection<AttendeeAvailability> AttendeesAvailability { get; } = new Collection<AttendeeAvailability>();
    }

    public class AttendeeAvailability
    {
        internal AttendeeAvailability(ServiceError errorCode)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; }

        public Collection<CalendarEvent> CalendarEvents { get; } = new Collection<CalendarEvent>();
    }

    public class CalendarEvent
    {
        internal CalendarEvent(DateTime startTime, DateTime endTime, LegacyFreeBusyStatus freeBusyStatus)
        {
            StartTime = startTime;
            EndTime = endTime;
            FreeBusyStatus = freeBusyStatus;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public LegacyFreeBusyStatus FreeBusyStatus { get; }
    }
}
