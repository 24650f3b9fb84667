/*
 * Groups one save record per event. Each field is created at construction, so none starts as null.
 * Several types share a base: Event2309Data extends Event2308Data, Event2309TALBETOR2023Data
 * extends Event2307QMAData, and Event2312ChristmasData extends Event2310HalloweenData. Code
 * written for a base type can therefore take either type.
 */
namespace ChaseGame.UserData
{
    public class UserEventData
    {
        public Event2301Data Event2301 = new Event2301Data();
        public Event2302Data Event2302 = new Event2302Data();
        public Event2303Data Event2303 = new Event2303Data();
        public Event2304Data Event2304 = new Event2304Data();
        public Event2305Data Event2305 = new Event2305Data();
        public Event2306Data Event2306 = new Event2306Data();
        public Event2307Data Event2307 = new Event2307Data();
        public Event2307QMAData Event2307QMA = new Event2307QMAData();
        public Event2308Data Event2308 = new Event2308Data();
        public Event2309Data Event2309 = new Event2309Data();
        public Event2309TALBETOR2023Data Event2309TALBETOR = new Event2309TALBETOR2023Data();
        public Event2310HalloweenData Event2310Halloween = new Event2310HalloweenData();
        public Event2311YocchandoData Event2311YocchandoData = new Event2311YocchandoData();
        public Event2312ChristmasData Event2312Christmas = new Event2312ChristmasData();
        public Event2312FirstAnniversaryData Event2312FirstAnniversary = new Event2312FirstAnniversaryData();
    }
}
