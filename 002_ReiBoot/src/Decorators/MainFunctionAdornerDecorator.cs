/*
 * Draws a small badge image over the top-right corner of a function element, picked by its
 * FunctionData.RecommendFlag and mirrored for Arabic. AddToAdornerLayer is the entry point: it
 * finds the element's adorner layer, asks FuncAdornerDecoratorFactory for a decorator of the
 * requested type and adds it. The constructor captures the FunctionData from the element's
 * DataContext. Each render then chains GetImageFlag (resource key to bitmap), GetRenderPosition
 * and GetTransformGroup. The key, position and transform methods are virtual, so a subclass such
 * as the MoreFunc decorator can change them.
 */
using AppService.Component;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.ViewModels.ProblemGuide;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ReiBoot.Decorators
{
    /// <summary>
    /// adorner的工厂类
    /// </summary>
    public class FuncAdornerDecoratorFactory
    {
        /// <summary>
        /// 创建AdornerDecorator，目前支持2类：1:MainFunc；2:MoreFunc
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="element">目标</param>
        /// <returns>Adorner类型的装饰器</returns>
        public static MainFunctionAdornerDecorator CreateAdornerDecorator(AdornerDecoratorType type, UIElement element)
        {
            // Stays null for AdornerDecoratorType.None or any type not listed below, and
            // AddToAdornerLayer then adds nothing.
            MainFunctionAdornerDecorator decorator = null;
            switch (type)
            {
                case AdornerDecoratorType.MainFunc:
                    decorator = new MainFunctionAdornerDecorator(element);
                    break;
                case AdornerDecoratorType.MoreFunc:
                    // This assignment compiles, so MoreFunctionAdornerDecorator derives from
                    // MainFunctionAdornerDecorator and reuses its render path.
                    decorator = new MoreFunctionAdornerDecorator(element);
                    break;
            }
            return decorator;
        }
    }

    /// <summary>
    /// 功能按钮装饰
    /// </summary>
    public class MainFunctionAdornerDecorator : Adorner
    {
        /// <summary>
        /// Set from DataContext in the constructor; while it is null the adorner draws nothing.
        /// </summary>
        protected FunctionData _curFunctionData;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="adornedElement">装饰目标</param>
        public MainFunctionAdornerDecorator(UIElement adornedElement)
            : base(adornedElement)
        {
            // 获取功能模型
            FrameworkElement element;
            // DataContext is read only here in this class, so a DataContext assigned or changed
            // after the adorner is built is not picked up.
            if ((element = adornedElement as FrameworkElement) != null)
            {
                if (element.DataContext is FunctionData)
                {
                    _curFunctionData = element.DataContext as FunctionData;
                }
                else
                {
                    ProblemGuideData guideData;
                    // Problem-guide items wrap a function model, so their badge follows the
                    // wrapped FunData.
                    if ((guideData = element.DataContext as ProblemGuideData) != null)
                    {
                        _curFunctionData = guideData.FunData;
                    }
                }
            }
        }

        /// <summary>
        /// 重写绘制
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // 为空不呈现
                if (_curFunctionData == null || _curFunctionData.RecommendFlag < 1)
                {
                    // A flag of 0 or below means no badge; resource keys exist only for flags 1, 2
                    // and 3.
                    return;
                }
                     BitmapSource bitSrc = GetImageFlag(_curFunctionData);
                if (bitSrc == null)
                {
                    // A blank resource key, or a resource that is missing or not a BitmapSource,
                    // yields null and skips drawing.
                    return;
                }
                Rect rcPosition = GetRenderPosition(bitSrc);

                TransformGroup tg = GetTransformGroup();
                if (tg != null)
                {
                    // 阿语需要先翻转图片
                    TransformedBitmap tb = new TransformedBitmap(bitSrc, tg);
                    drawingContext.DrawImage(tb, rcPosition);
                }
                else
                {
                    drawingContext.DrawImage(bitSrc, rcPosition);
                }
            }
            catch (Exception ex)
            {
                // Any render error is logged and swallowed, so the exception does not leave
                // OnRender.
                LogHelper.WriteLog("XFunc ", ex);

            }
        }

        /// <summary>
        /// 获得当前需要展示的图片标志，功能试用、测试版图片
        /// </summary>
        /// <param name="funcData">装饰目标</param>
        /// <returns>返回标志</returns>
        protected BitmapSource GetImageFlag(FunctionData funcData)
        {
            BitmapSource iconSrc = null;
            string resKey = GetImageResourceKey(funcData);

            if (!string.IsNullOrWhiteSpace(resKey))
            {
                // The lookup goes through application-level resources, not the adorned element's
                // own resources.
                iconSrc = Application.Current.TryFindResource(resKey) as BitmapSource;
            }
            return iconSrc;
        }

        protected virtual string GetImageResourceKey(FunctionData funcData)
        {
            string imgResKey = string.Empty;
            if (funcData == null)
            {
                return imgResKey;
            }

            // Falls back to "en" when no current language info exists, so only an explicit "ar"
            // selects the Arabic artwork.
            string langName =  Components.LanSer.CurrentInfo?.Name??"en";

            int recommendFlag = _curFunctionData.RecommendFlag;
            switch (recommendFlag)
            {
                case 1://最新功能
                    imgResKey = langName.ToLower() == "ar" ? "MainFunc_NewFlag_ar" : "MainFunc_NewFlag";
                    break;
                case 2://Beta 内测
                    imgResKey = langName.ToLower() == "ar" ? "MainFunc_BetaFlag_ar" : "MainFunc_BetaFlag";
                    break;
                case 3://更多功能
                    // The More-tools badge is named after the configured icon of the
                    // more-functions entry, e.g. "tool.png" becomes key "MainFunc_MoreTool_tool",
                    // or "MainFunc_MoreTool_tool_ar" for Arabic.
                    string iconFilename = FunctionConfigMgr.Instance.GetIconFilename(FunctionIdDefine.ID_MOREFUNC);
                    if (!string.IsNullOrEmpty(iconFilename))
                    {
                        iconFilename = iconFilename.Contains(".png") ? iconFilename.Replace(".png", "") : iconFilename;
                    }
                    string strTemp = "MainFunc_MoreTool_" + iconFilename;
                    imgResKey = langName.ToLower() == "ar" ? strTemp + "_ar" : strTemp;
                    break;
            }
            // Any other flag value returns the empty key, which GetImageFlag turns into no image.
            return imgResKey;
        }

        protected virtual TransformGroup GetTransformGroup()
        {
            TransformGroup tg = null;
            // 阿语需要翻转
            var langName = Components.LanSer.CurrentInfo?.Name ?? "en";

            if (langName.ToLower() == "ar")
            {
                tg = new TransformGroup();
                // A vertical flip followed by a 180-degree rotation nets out to a left-right
                // mirror of the bitmap.
                tg.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                tg.Children.Add(new RotateTransform(180, 0.5, 0.5));
            }
            // Null for every non-Arabic language, which tells OnRender to draw the bitmap
            // unchanged.
            return tg;
        }

        protected virtual Rect GetRenderPosition(BitmapSource bitSrc)
        {
            if (bitSrc == null)
            {
                return new Rect(0, 0, 0, 0);
            }
            double scale = 2;
            // The bitmap is drawn at half its pixel size, e.g. an 80x40 bitmap on a 200x100
            // element gives Rect(160, 0, 40, 20), flush with the top-right corner.
            double width = bitSrc.PixelWidth / scale;
            double height = bitSrc.PixelHeight / scale;
            // Uses RenderSize, so before the element is arranged the size is zero and the badge
            // starts at a negative X.
            Rect rcAdorned = new Rect(this.AdornedElement.RenderSize);
            Rect rect = new Rect(rcAdorned.TopRight.X - width, rcAdorned.TopRight.Y, width,height);
            return rect;
        }

        /// <summary>
        /// 创建当前目标的装饰器
        /// </summary>
        /// <param name="type">装饰器类型</param>
        /// <param name="element">目标</param>
        /// <param name="isHitTestVisible">装饰器是否可点击</param>
        public static bool AddToAdornerLayer(AdornerDecoratorType type, UIElement element, bool isHitTestVisible = false)
        {
            bool out_ret = false;
            // 校验
            if (element == null || type == AdornerDecoratorType.None)
            {
                return out_ret;
            }
            // 创建装饰器图层
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                MainFunctionAdornerDecorator decorator = FuncAdornerDecoratorFactory.CreateAdornerDecorator(type, element);
                if (decorator != null)
                {
                    // Defaults to false, so mouse input passes through the badge to the element
                    // beneath.
                    decorator.IsHitTestVisible = isHitTestVisible;
                    layer.Add(decorator);
                    out_ret = true;
                }
            }
            // True only when an adorner was created and added; each successful call adds another
            // new adorner to the layer.
            return out_ret;
        }
    }
}
