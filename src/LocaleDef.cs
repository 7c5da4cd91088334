using UnityEngine;
using System.Collections;

// Contains definitions as to how the credits page window should be rendered,
// will be determined by the locale. There are many locales that require different fonts and sizes.
public static partial class LocaleDef
{
    // CreditsPageFontSize determines the font size of the credits page text.
    // CreditsPageLabelWidth and CreditsPageLabelHeight determines the size of a sequence element on the credits page.
    public readonly static Hashtable DEFS = new Hashtable()
    {
        {
            "en-US", new Hashtable() // American English
            {
                { "CreditsPageFontSize", 12 },
                { "CreditsPageLabelWidth", 450 },
                { "CreditsPageLabelHeight", 30 }
            }
        },
        {
          "en-ZA", new Hashtable() // South African English
          {
              { "CreditsPageFontSize", 12 },
              { "CreditsPageLabelWidth", 500 },
              { "CreditsPageLabelHeight", 30 }
          }
        },
        {
          "en-CA", new Hashtable()  // Canadian English
          {
              { "CreditsPageFontSize", 12 },
              { "CreditsPageLabelWidth", 450 },
              { "CreditsPageLabelHeight", 30 }
          }
        },
        {
          "zh-CN", new Hashtable() // Chinese (Simplified, Mainland China)
          {
              { "CreditsPageFontSize", 20 },
              { "CreditsPageLabelWidth", 475 },
              { "CreditsPageLabelHeight", 40 }
          }
        },
        {
          "zh-TW", new Hashtable() // Chinese (Traditional, Taiwan)
          {
              { "CreditsPageFontSize", 20 },
              { "CreditsPageLabelWidth", 475 },
              { "CreditsPageLabelHeight", 40 }
          }
        },
        {
          "zh-HK", new Hashtable() // Chinese (Traditional, Hong Kong)
          {
              { "CreditsPageFontSize", 20 },
              { "CreditsPageLabelWidth", 475 },
              { "CreditsPageLabelHeight", 40 }
          }
        }
    };
}
