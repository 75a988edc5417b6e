/*
 * Chooses the image template for the enter-recovery action from the page type. Only NormalConnect
 * shows the "can enter" image and EnteringRecovery shows the in-progress image. Every other state
 * shows the "cannot enter" image.
 */
using ReiBoot.Enum;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Selector
{
    public class EnterRecoveryImageTemplateSelector: DataTemplateSelector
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
                case EnterExitRecoveryPageType.NormalConnect:
                    {
                        resourcename = "CanEnterRecoveryImageTemplate";
                        break;
                    }
                case EnterExitRecoveryPageType.EnteringRecovery:
                    {
                        resourcename = "EnteringRecoveryImageTemplate";
                        break;
                    }
                // Covers NoConnect, RecoveryConnect, DFUConnect and ExitingRecovery.
                default:
                    {
                        resourcename = "CanotEnterRecoveryImageTemplate";
                        break;
                    }
            }

            // A key missing from the resources gives null here instead of an exception.
            return frameworkelement.TryFindResource(resourcename) as DataTemplate;
        }
    }
}
