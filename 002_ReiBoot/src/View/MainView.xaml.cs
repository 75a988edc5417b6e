/*
 * Handles the home view's buttons. Each click handler navigates with NavigationHelper.GoToPage to
 * a component URI, and every handler except the data-recovery one reports the click through GA and
 * GAHelper. The repair handler chooses its target page by registration state. It then records the
 * chosen function in ProductFunctionHelper.CurFunctionType, which its later timing event reads.
 * Border_Loaded decorates function tiles whose bound FunctionData asks for a recommendation badge.
 */
namespace ReiBoot.View
{
    using AppService.VVM;
    using CommonRegister.Helpers;
    using Decorators;
    using Helper;
    using Models;
    using System.Windows;
    using System.Windows.Controls;
    using View.FixiOS;

    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : BaseView
    {
        public MainView()
        {
            this.InitializeComponent();
        }

        //点击了更多工具
        private void Btn_Click_MoreTools(object sender, RoutedEventArgs e)
        {
            // Navigation is requested before the analytics calls, so the page switch does not
            // depend on them. The Homeclick event below tags the click as More_Buttons together
            // with the current GAHelper.State.
            NavigationHelper.GoToPage("/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml");
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickiOSSystemGuideline, Label = string.Empty });
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickEnterGuideness, Label = string.Empty });
            GAHelper.UploadFirstEnterFunctionAtMain("ToolBox");
            GAHelper.SendHomeTimeGA("MoreTools");
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = new System.Collections.Generic.Dictionary<string, string>() { { "Label1", "More_Buttons" }, { "Label6", GAHelper.State } } });
        }

        //点击修复系统
        private void Button_Click_Fix(object sender, RoutedEventArgs e)
        {
            // Registered users go straight to fix-mode selection. Others land on FixMainView, and
            // only that path sends EnterRepair and Enter_Repair with the literal label "Null".
            if (NewRegisterBuyHelper.IsRegisted)
            {
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
            }
            else
            {
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.EnterRepair, Label = "Null" });
                GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Enter_Repair, Labels = new System.Collections.Generic.Dictionary<string, string>() { { "Label6", "Null" } } });
                NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/FixMainView.xaml");
            }
            // Set before the timing call below, which sends the enum's name, e.g. "RepairSystem",
            // as its label.
            ProductFunctionHelper.CurFunctionType = Enum.ProductFunction.RepairSystem;
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Homeclick, Labels = new System.Collections.Generic.Dictionary<string, string>() { { "Label1", "Enter_Repair" }, { "Label6", GAHelper.State } } });
            GAHelper.SendHomeTimeGA(ProductFunctionHelper.CurFunctionType.ToString());
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickiOSSystemRepair, Label = string.Empty });
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickEnterFix, Label = string.Empty });
            GAHelper.UploadFirstEnterFunctionAtMain("FixiOS");
        }

        //Btn显示角标
        private void Border_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler may be attached to any element. A sender that is not a FrameworkElement,
            // or whose DataContext is not FunctionData, gets no badge.
            var element = sender as FrameworkElement;
            if (element is null) { return; }
            //如果是不需要显示推荐功能，直接返回
            var functionData = element.DataContext as FunctionData;
            if (functionData is null) { return; }
            // A RecommendFlag of 0 or below means no badge; 1 or more, e.g. 2, reaches the adorner
            // call.
            if (functionData.RecommendFlag < 1)
            {
                return;
            }
            MainFunctionAdornerDecorator.AddToAdornerLayer(Enum.AdornerDecoratorType.MainFunc, element, false);
        }

        //页面初始化
        private void Mainview_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //防止数据丢失导航
        private void Btn_Click_PreventDataRecovery(object sender, RoutedEventArgs e)
        {
            NavigationHelper.GoToPage("/ReiBoot;component/View/PreventDataRecovery/PreventDataMainView.xaml");
        }
    }
}
