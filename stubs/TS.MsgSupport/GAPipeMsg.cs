// Stand-in for the maker's TS.MsgSupport library: the analytics messages the program sends to the
// maker's toolkit.
namespace TS.MsgSupport
{
    public enum GAType
    {
        StartupGAType,
        StartupIsCracked,
        EnumRegiste,
        MustGa
    }

    public class GAPipeMsg
    {
        public GAType GAType { get; set; }

        public bool IsLogin { get; set; }

        public bool IsCracked { get; set; }

        /// <summary>
        /// The event itself, for GAType.MustGa.
        /// </summary>
        public GAInfo Info { get; set; }
    }

    public class GAInfo
    {
        public int Pid { get; set; }

        public string GA4Id { get; set; }

        public string Category { get; set; }

        public string Action { get; set; }

        public string Label { get; set; }

        public string Dimension { get; set; }

        public string Account { get; set; }
    }
}
