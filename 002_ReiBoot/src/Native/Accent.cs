using System;
using System.Diagnostics;
using System.Windows;

namespace ReiBoot.Native
{
    /// <summary>
    /// Defines a color scheme.
    /// </summary>
    [DebuggerDisplay("accent={Name}, res={Resources.Source}")]
    public class Accent
    {
        /// <summary>The resource dictionary containing the resources of the accent.</summary>
        public ResourceDictionary Resources;

        /// <summary>The display name of the accent.</summary>
        public string Name { get; set; }

        /// <summary>Initializes a new instance of the <see cref="Accent" /> class.</summary>
        public Accent()
        {
            // default ctor for xaml
        }

        /// <summary>Initializes a new instance of the <see cref="Accent" /> class.</summary>
        public Accent(string name, Uri resourceAddress)
        {
            // Setting Source loads the dictionary at once, so an unresolvable address fails in
            // this constructor.
            this.Name = name;
            this.Resources = new ResourceDictionary() { Source = resourceAddress };
        }
    }
}
