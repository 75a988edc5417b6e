/*
 * Adapts the main-function adorner to the more-functions list by overriding three hooks of
 * MainFunctionAdornerDecorator. It picks a flag image key from the item's recommend flag and
 * builds an image transform that depends on whether the UI language is Arabic. It also places the
 * image as a fixed 48 by 48 square at the adorned element's top-left corner.
 */
using AppService.Component;
using ReiBoot.Models;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ReiBoot.Decorators
{
    public class MoreFunctionAdornerDecorator: MainFunctionAdornerDecorator
    {
        public MoreFunctionAdornerDecorator(UIElement adornedElement) : base(adornedElement)
        {
        }

        protected override string GetImageResourceKey(FunctionData funcData)
        {
            var imageKey = string.Empty;
            // A null argument gives an empty key; otherwise the switch reads the inherited
            // _curFunctionData field, not funcData.
            if(funcData == null)
                return imageKey;

            var curLanCulture = Components.LanSer.CurrentInfo?.Name;

            // Flag values other than isNew, isBeta and isHot leave the key empty.
            switch (_curFunctionData.RecommendFlag)
            {
                case (int) ReiBoot.Enum.RecommendFlag.isNew:
                    imageKey = "MoreFunc_NewFlag";
                    break;
                case (int)ReiBoot.Enum.RecommendFlag.isBeta:
                    imageKey = "MoreFunc_betaFlag";
                    break;
                case (int)ReiBoot.Enum.RecommendFlag.isHot:
                    imageKey = "MoreFunc_HotFlag_ar";
                    break;

            }

            return imageKey;
        }

        protected override TransformGroup GetTransformGroup()
        {
            TransformGroup imgTransformGroup = new TransformGroup();
            // Without a current culture the name defaults to "en". Only the exact name "ar",
            // ignoring case, matches, so a name such as "ar-SA" takes the else branch.
            var curLanCulture = Components.LanSer.CurrentInfo?.Name ?? "en";
            if (curLanCulture.ToLower() == "ar")
            {
                // Scaling Y by -1 and then rotating 180 degrees about the same point (0.5, 0.5)
                // amounts to a horizontal mirror: (x, y) becomes (x, -y) and then (-x, y) relative
                // to that point.
                imgTransformGroup.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                imgTransformGroup.Children.Add(new RotateTransform(180, 0.5, 0.5));
            }
            else
            {
                // All other languages turn the image a quarter turn counterclockwise.
                imgTransformGroup.Children.Add(new RotateTransform(-90, 0.5, 0.5));
            }

            return imgTransformGroup;
        }

        protected override Rect GetRenderPosition(BitmapSource bitSrc)
        {
            if (bitSrc == null)
                return new Rect(0, 0, 0, 0);

            Rect adornedElementRect = new Rect(AdornedElement.RenderSize);
            // new Rect(Size) starts at (0, 0), so the image always sits at the element's top-left
            // as a 48 by 48 square whatever the bitmap's size; a null bitmap gets an empty
            // rectangle.
            return new Rect(adornedElementRect.TopLeft.X, adornedElementRect.TopLeft.Y, 48, 48);
        }
    }
}
