/*
 * Chooses the main DataTemplate of the enter/exit recovery page from an EnterExitRecoveryPageType
 * value. It finds the template by resource key, starting from the container element. The three
 * connected states share one template, while no connection, entering and exiting each get their
 * own.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
    public class EnterExitRecoveryPageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not an EnterExitRecoveryPageType get no template.
            if (!(item is EnterExitRecoveryPageType))
            {
                return null;
            }

            var frameworkelement =
                    container as FrameworkElement;
            EnterExitRecoveryPageType pageType = (EnterExitRecoveryPageType)item;

            string resourcename = string.Empty;

            switch (pageType)
            {
                case EnterExitRecoveryPageType.NoConnect:
                    {
                        resourcename = "NoConnectTemplate";
                        break;
                    }
                // Normal, recovery and DFU connections share one layout. The image selectors are
                // what tell them apart.
                case EnterExitRecoveryPageType.NormalConnect:
                case EnterExitRecoveryPageType.RecoveryConnect:
                case EnterExitRecoveryPageType.DFUConnect:
                    {
                        resourcename = "ConnectTemplate";
                        break;
                    }
                case EnterExitRecoveryPageType.EnteringRecovery:
                    {
                        resourcename = "EnteringRecoveryTemplate";
                        break;
                    }
                case EnterExitRecoveryPageType.ExitingRecovery:
                    {
                        resourcename = "ExitingRecoveryTemplate";
                        break;
                    }
            }

            // TryFindResource searches up the element tree and then the application resources. It
            // returns null rather than throwing when the key is missing.
            return frameworkelement.TryFindResource(resourcename) as DataTemplate;
        }
    }
}
