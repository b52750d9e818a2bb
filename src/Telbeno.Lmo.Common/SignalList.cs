namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The titles and icons of the Shepard's signals
    /// </summary>
    public static class SignalList
    {
        /// <summary>
        /// The title of a signal; -2 stands for all the citations
        /// </summary>
        public static string GetTitle(int signalId)
        {
            switch ((CitingDecisionSignalMapping)signalId)
            {
                case CitingDecisionSignalMapping.Warning:
                    return "Warning: Negative treatment is indicated";
                case CitingDecisionSignalMapping.Questioned:
                    return "Questioned: Validity questioned by citing references";
                case CitingDecisionSignalMapping.Caution:
                    return "Caution: Possible negative treatment";
                case CitingDecisionSignalMapping.Positive:
                    return "Positive treatment is indicated";
                case CitingDecisionSignalMapping.Neutral:
                    return "Citing references with analysis available";
                case CitingDecisionSignalMapping.CitingReferences:
                    return "Citation information available";
                default:
                    return signalId == -2 ? "All Citations" : "No signal";
            }
        }

        /// <summary>
        /// The icon of a signal, relative to the content folder, or empty when it has none
        /// </summary>
        public static string GetImageLocation(int signalId)
        {
            var signal = (CitingDecisionSignalMapping)signalId;
            return signal >= CitingDecisionSignalMapping.Warning && signal <= CitingDecisionSignalMapping.CitingReferences
                ? "SignalIcons\\" + signal + ".png"
                : string.Empty;
        }
    }
}
