/*
 * Chooses the image template for the exit-recovery action from the page type. Only RecoveryConnect
 * shows the "can exit" image and ExitingRecovery shows the in-progress image. Every other state
 * shows the "cannot exit" image.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
    public class ExitRecoveryImageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is EnterExitRecoveryPageType))
            {
                return null;
            }

            var frameworkelement =
                    container as FrameworkElement;
            EnterExitRecoveryPageType pagetype = (EnterExitRecoveryPageType)item;

            string resourcename = string.Empty;

            switch( pagetype )
            {
                case EnterExitRecoveryPageType.RecoveryConnect:
                    {
                        resourcename = "CanExitRecoveryImageTemplate";
                        break;
                    }
                case EnterExitRecoveryPageType.ExitingRecovery:
                    {
                        resourcename = "ExitingRecoveryImageTemplate";
                        break;
                    }
                // Covers NoConnect, NormalConnect, DFUConnect and EnteringRecovery.
                default:
                    {
                        resourcename = "CanotExitRecoveryImageTemplate";
                        break;
                    }
            }

            // A key missing from the resources gives null here instead of an exception.
            return frameworkelement.TryFindResource(resourcename) as DataTemplate;
        }
    }
}
