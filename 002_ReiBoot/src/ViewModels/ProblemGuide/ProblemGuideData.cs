using ReiBoot.Models;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// One function offered on the problem guide page.
    /// </summary>
    public class ProblemGuideData
    {
        public FunctionData FunData { get; set; }
    }
}
