namespace CameraCompanion.Recordings.Playback
{
    /// <summary>Turns the outcome of a camera search into the result the scheduler reports.</summary>
    public static class SearchResultTypeExtensions
    {
        public static SchedulerResult ToSchedulerResult(this SearchResultType searchResultType, bool foundRecordings)
        {
            switch (searchResultType)
            {
                case SearchResultType.Ok:
                    return foundRecordings ? SchedulerResult.RecordingsFound : SchedulerResult.NoRecordingsFound;
                case SearchResultType.NoContact:
                    return SchedulerResult.NoContact;
                case SearchResultType.InvalidCredentials:
                    return SchedulerResult.InvalidCredentials;
                case SearchResultType.VapixError:
                case SearchResultType.CameraError:
                    return SchedulerResult.VapixError;
                case SearchResultType.Canceled:
                    return SchedulerResult.Canceled;
                case SearchResultType.Incapable:
                    return SchedulerResult.Incapable;
                case SearchResultType.UntrustedCertificate:
                    return SchedulerResult.UntrustedCertificate;
                default:
                    return SchedulerResult.None;
            }
        }
    }
}
