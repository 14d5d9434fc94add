/*
 * Holds shared lookup data: property names and property type names to skip when deciding what to
 * translate, plus text replacements for CDATA markers and quote entities.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace DALDAVEL.Constants
{
    public static class DataConstant
    {
        //Keys which should not be translated
        public static string[] keysNotToTranslate = { "PageURLSegment", "PageMasterLanguageBranch", "PageLanguageBranch", "PageGUID", "PageContentAssetsID", "PageTypeName", "PageImage", "PageLink", "PageParentLink", "PageCreatedBy", "PageChangedBy", "PageDeletedBy",
        "PageContentOwnerID", "PageLinkURL", "PageShortcutLink", "PageArchiveLink", "PageExternalURL", "ButtonLink" };

        // Data types list - which we don't want to translate
        public static string[] typesNotToTranslate = { "PropertyBlock`1", "Boolean", "Number", "FloatNumber", "Url", "SortOrder", "PageReference", "ContentArea", "ContentReference" };

        /// <summary>
        /// Both the HTML-encoded and the raw CDATA delimiters map to empty text, so either form is
        /// removed, while curly-quote entities become literal characters.
        /// </summary>
        public static Dictionary<string, string> escapeSpecialCharactersDictionary = new Dictionary<string, string>() { { "&lt;![CDATA[","" }, { "]]&gt;", "" }, { "<![CDATA[", "" }, { "]]>", "" }, {"&ldquo;", "“"}, {"&rdquo;", "”"} };
    }
}
