/*
 * Fills a tracking message's Category from the GAAction member's Description attribute and its
 * Action from the member's name. Members that carry the combined Mac/iOS attribute get a "_Mac"
 * suffix on both values while a Mac function is current, so one enum member reports separately for
 * each platform.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ReiBoot.Helper
{
    public class GAMessageEx : GAMessage
    {
        public GAAction EnumAction
        {
            set
            {
                var enumMemberInfo = value.GetType().GetField(System.Enum.GetName(typeof(GAAction), value));
                Category = ((DescriptionAttribute)Attribute.GetCustomAttribute(enumMemberInfo, typeof(DescriptionAttribute))).Description;
                Action = value.ToString();

                //Mac and ios合并数据处理
                Attributes.MacAndiOSGADataAttribute macAndiOSGADataAttribute = (Attributes.MacAndiOSGADataAttribute)Attribute.GetCustomAttribute(enumMemberInfo, typeof(Attributes.MacAndiOSGADataAttribute));
                if (macAndiOSGADataAttribute != null && macAndiOSGADataAttribute.IsMacAndiOSData && Helper.ProductFunctionHelper.IsMacFunction)
                {
                    Category = $"{Category}_Mac";
                    Action = $"{Action}_Mac";
                }
            }
        }
    }
}
