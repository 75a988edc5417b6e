using System;

namespace ReiBoot.Attributes
{
    /// <summary>
    /// Marks an analytics action whose data is kept apart for Mac functions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MacAndiOSGADataAttribute : Attribute
    {
        public bool IsMacAndiOSData { get; }

        public MacAndiOSGADataAttribute(bool isMacAndiOSData)
        {
            IsMacAndiOSData = isMacAndiOSData;
        }
    }
}
