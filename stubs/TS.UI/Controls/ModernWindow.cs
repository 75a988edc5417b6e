// Stand-in for the maker's TS.UI library: the program's window and dialog base, a plain WPF window.
using System.Windows;
using System.Windows.Input;

namespace TS.UI.Controls
{
    public class ModernWindow : Window, IView
    {
        public ModernWindow()
        {
            // The windows' own close buttons raise the system close command.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => Close()));
        }

        /// <summary>
        /// The frame this window navigates its pages in (the main window's main_frame), or null.
        /// </summary>
        public ModernFrame NavigationFrame
        {
            get
            {
                return ModernFrame.FindIn(this);
            }
        }
    }
}
