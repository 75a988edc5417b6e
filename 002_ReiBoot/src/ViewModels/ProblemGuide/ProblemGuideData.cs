using ReiBoot.Models;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// One function offered on the problem guide page.
    /// </summary>
    public class ProblemGuideData
    {
        public FunctionData FunData { get; set; }

        /// <summary>
        /// The function's name in the current language, as the page shows it.
        /// </summary>
        public string Title { get; set; }
    }
}
