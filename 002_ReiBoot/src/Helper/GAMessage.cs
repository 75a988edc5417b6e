/*
 * Holds the fields of one analytics event and turns them into one slash-separated text.
 */
using System.Collections.Generic;

namespace ReiBoot.Helper
{
    /// <summary>
    /// One analytics event: category, action and label, or several labels by name.
    /// </summary>
    public class GAMessage
    {
        public string Category { get; set; } = string.Empty;

        public string Action { get; set; } = string.Empty;

        public string Label { get; set; } = string.Empty;

        public Dictionary<string, string> Labels { get; set; }

        public string Message { get; set; } = string.Empty;

        public bool IsTrial { get; set; }

        public override string ToString()
        {
            // A null Labels adds nothing; each pair prints as "[key, value]" and pairs are joined
            // by commas, so {a: b} gives "[a, b]".
            string labels = Labels == null ? string.Empty : string.Join(",", Labels);
            // Labels and Message follow Label with no separator: Category "Fix", Action "Run",
            // Label "x" and Message "m" give "Fix/Run/xm".
            return string.Format("{0}/{1}/{2}{3}{4}", Category, Action, Label, labels, Message);
        }
    }
}
