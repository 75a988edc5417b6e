/*
 * Describes one selectable interface language: its LCID, display, English and short names, and the
 * resource dictionary applied for it.
 */
using System;
using System.Windows;

namespace ReiBoot.Services
{
    public class LanguageItem
    {
         public Int32 LCID { get; set; }

         public String DisplayName { get; set; }

         public String EnglishName { get; set; }

         public String Name { get; set; }

         public ResourceDictionary LanguageResource { get; set; }
    }
}
