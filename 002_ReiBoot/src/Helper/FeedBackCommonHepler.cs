/*
 * Connects the shared feedback component to this application and opens its dialog. The static
 * constructor runs Init before the class is first used. Init sets the logger and success image,
 * and adds handlers for the log path, mail sending and three link actions. Handlers are attached
 * with +=, so a second call to Init would register each one again.
 */
using System;
using System.Windows;
using DllWrapper.FeedBack;
using FeedbackCommon.Helpers;
using FeedbackCommon.Models;
using ReiBoot.Manager;
using System.IO;
using AppService.Component;
using TSCommon;

namespace ReiBoot.Helper
{
    public class FeedBackCommonHepler
    {
        static FeedBackCommonHepler()
        {
            Init();
        }
        protected static void Init()
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");

            ResourceDictionaryHelper.InitLogger(new CommonLogerImpl());
            ResourceDictionaryHelper.SuccessImagePath = @"pack://application:,,,/ReiBoot;component/Themes/Images/Success.png";
            // The log hook returns the logs folder under the application base directory, fixed
            // when Init ran.
            CommonAction.CompressLog += () => logPath;

            CommonAction.SendMailFunc += (p) => FeedBack.SendMail(TSCommon.TSCommon.Instance().GetPID(), p.UserEmailAddress, p.MailContent, p.AttachmentPath);
            CommonAction.CustomerCenterAction += () => TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Customer, string.Empty);
            CommonAction.SupportAction += () => TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Support, string.Empty);
            CommonAction.OrderFAQAction += () => TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.OrderFAQ, string.Empty);
        }

        public static void ShowFeedBackDialog(string info)
        {
            // Uses the current UI culture and the main window as owner, so it needs a running WPF
            // Application.
            FeedBackHelper.ShowFeedBackWin(Components.LanSer.CurrentInfo.Culture, info, Application.Current.MainWindow);
        }
    }
}
