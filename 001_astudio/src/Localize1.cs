/*
 * Windows charset, locale-ID and code-page values are kept here as public static ints, next to
 * shared localization state: a language resource handle, a font charset, a font name and a font
 * size. The helper methods look up a string resource by numeric ID through RsrcUtl.StringRsrc and
 * pass the text to UiCtrl, either to set a control's caption or to add a list item. No shown code
 * assigns the state fields, and IsLocalized reads only the handle. These fields are static,
 * non-readonly ints, so any caller can reassign them at runtime.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;

namespace astudio {
    public sealed class Localize1 {

        public static int CB_MAX_STRING = 256;
        /// <summary>
        /// These match the Windows GDI font charset identifiers, the kind of value m_iFontCharset
        /// holds.
        /// </summary>
        public static int ANSI_CHARSET = 0;
        public static int DEFAULT_CHARSET = 1;
        public static int IDS_ProjectName = 100;
        public static int IDS_HtmlFolder = 102;
        public static int IDS_FontName = 103;
        public static int IDS_Charset = 104;
        public static int IDS_FontSize = 105;
        public static int SYMBOL_CHARSET = 2;
        public static int MAC_CHARSET = 77;
        public static int SHIFTJIS_CHARSET = 128;
        public static int HANGEUL_CHARSET = 129;
        /// <summary>
        /// HANGUL is a second spelling of HANGEUL with the same value, 129, so either name selects
        /// the same charset.
        /// </summary>
        public static int HANGUL_CHARSET = 129;
        public static int JOHAB_CHARSET = 130;
        public static int GB2312_CHARSET = 134;
        public static int CHINESEBIG5_CHARSET = 136;
        public static int GREEK_CHARSET = 161;
        public static int TURKISH_CHARSET = 162;
        public static int VIETNAMESE_CHARSET = 163;
        public static int HEBREW_CHARSET = 177;
        public static int ARABIC_CHARSET = 178;
        public static int BALTIC_CHARSET = 186;
        public static int RUSSIAN_CHARSET = 204;
        public static int THAI_CHARSET = 222;
        public static int EASTEUROPE_CHARSET = 238;
        public static int OEM_CHARSET = 255;
        /// <summary>
        /// These are Windows locale identifiers, with the primary language in the low 10 bits and
        /// the sublanguage above them. For example, 2052 (0x804) is sublanguage 2 of primary 4,
        /// while 1028 (0x404) is sublanguage 1 of the same primary.
        /// </summary>
        public static int LCID_Arabic = 1025; // (&H401);
        public static int LCID_Cyrillic = 1049; // (&H419);
        public static int LCID_Czech = 1029; // (&H405);
        public static int LCID_Dutch = 1043; // (&H413);
        public static int LCID_General = 1033; // (&H409);
        public static int LCID_Greek = 1032; // (&H408);
        public static int LCID_Hebrew = 1037; // (&H40D);
        public static int LCID_Hungarian = 1038; // (&H40E);
        public static int LCID_Icelandic = 1039; // (&H40F);
        public static int LCID_Norwdan = 1030; // (&H406);
        /// <summary>
        /// The PDX entries repeat existing values: 1033 as LCID_General, 1030 as LCID_Norwdan and
        /// 1053 as LCID_SwedFin. A lookup from a number back to a name therefore cannot tell these
        /// pairs apart.
        /// </summary>
        public static int LCID_PDXIntl = 1033; // (&H409);
        public static int LCID_PDXNor = 1030; // (&H406);
        public static int LCID_PDXSwe = 1053; // (&H41D);
        public static int LCID_Polish = 1045; // (&H415);
        public static int LCID_Spanish = 1034; // (&H40A);
        public static int LCID_SwedFin = 1053; // (&H41D);
        public static int LCID_Turkish = 1055; // (&H41F);
        public static int LCID_Japanese = 1041; // (&H411);
        public static int LCID_ChineseSimplified = 2052; // (&H804);
        public static int LCID_ChineseTraditional = 1028; // (&H404);
        public static int LCID_Korean = 1042; // (&H412);
        public static int LCID_Thai = 1054; // (&H41E);
        public static int LCID_Slovenian = 1060; // (&H424);
        /// <summary>
        /// The first four values select the system ANSI, OEM, Mac or current-thread ANSI code page
        /// rather than naming a numbered page; the values from 932 upward are actual code page
        /// numbers.
        /// </summary>
        public static int CP_ACP = 0;
        public static int CP_OEMCP = 1;
        public static int CP_MACCP = 2;
        public static int CP_THREAD_ACP = 3;
        public static int CP_SYMBOL = 42;
        public static int CP_Japanese_ShiftJIS = 932;
        public static int CP_Chinese_Simplified_GB2312 = 936;
        public static int CP_Korean = 949;
        public static int CP_Chinese_Traditional_Big5 = 950;
        public static int CP_UTF7 = 65000;
        public static int CP_UTF8 = 65001;
        /// <summary>
        /// This block reuses many LCID values under other names, for example LidRussian and
        /// LCID_Cyrillic are both 1049, and LidTaiwan and LCID_ChineseTraditional are both 1028.
        /// </summary>
        public static int LidUnknown = 65535; // (&HFFFF)
        public static int LidNone = 0; // (&H0)
        public static int LidNoProof = 1024; // (&H400)
        public static int LidArabic = 1025; // (&H401)
        public static int LidDanish = 1030; // (&H406)
        public static int LidGerman = 1031; // (&H407)
        public static int LidSwissGerman = 2055; // (&H807)
        public static int LidAmerican = 1033; // (&H409)
        public static int LidBritish = 2057; // (&H809)
        public static int LidAustralian = 3081; // (&HC09)
        public static int LidSpanish = 1034; // (&H40A)
        public static int LidFinnish = 1035; // (&H40B)
        public static int LidFrench = 1036; // (&H40C)
        public static int LidFrenchCanadian = 3084; // (&HC0C)
        public static int LidHebrew = 1037; // (&H40D)
        public static int LidItalian = 1040; // (&H410)
        public static int LidDutch = 1043; // (&H413)
        public static int LidDutchPreferred = 19;
        public static int LidDutchBelgian = 2067; // (&H813)
        public static int LidNorskBokmal = 1044; // (&H414)
        public static int LidNorskNynorsk = 2068; // (&H814)
        public static int LidPortBrazil = 1046; // (&H416)
        public static int LidPortIberian = 2070; // (&H816)
        public static int LidSwedish = 1053; // (&H41D)
        public static int LidCatalan = 1027; // (&H403)
        public static int LidRussian = 1049; // (&H419)
        public static int LidCzech = 1029; // (&H405)
        public static int LidHungarian = 1038; // (&H40E)
        public static int LidPolish = 1045; // (&H415)
        public static int LidJapanese = 1041; // (&H411)
        public static int LidKorean = 1042; // (&H412)
        public static int LidTaiwan = 1028; // (&H404)
        public static int LidChina = 2052; // (&H804)
        public static int LidTurkish = 1055; // (&H41F)
        public static int LidGreek = 1032; // (&H408)
        public static int LidBasque = 1069; // (&H42D)
        public static int LidSlovenian = 1060; // (&H424)
        public static int LidMalaysian = 1086; // (&H43E)
        public static int LidAfrikaans = 1078; // (&H436)
        public static int LidBulgarian = 1026; // (&H402)
        public static int LidCroatian = 1050; // (&H41A)
        public static int LidEstonian = 1061; // (&H425)
        public static int LidLatvian = 1062; // (&H426)
        public static int LidLithuanian = 1063; // (&H427)
        public static int LidMacedonian = 1071; // (&H42F)
        public static int LidRomanian = 1048; // (&H418)
        public static int LidSerbianCyrillic = 3098; // (&HC1A)
        public static int LidSerbianLatin = 2074; // (&H81A)
        public static int LidByelorussian = 1059; // (&H423)
        public static int LidSlovak = 1051; // (&H41B)
        public static int LidUkrainian = 1058; // (&H422)
        public static int LidIcelandic = 1039; // (&H40F)
        public static int LidVietnamese = 1066; // (&H42A)
        public static int LidThai = 1054; // (&H41E)
        public static int VBLABEL_CAPTIONOFFSET = 132;
        public static int VBM_WINDOWTITLEADDR = 4241;
        public static int IDS_NullStr = 20000; // used by Localize.bas

        /// <summary>
        /// All four fields start at zero or null, so until something assigns them the code behaves
        /// as unlocalized with no font override.
        /// </summary>
        public static int m_hDllLang = 0;		// DLL Instance for language-dependent resources
        public static int m_iFontCharset = 0;	// Character set to use for fonts
        public static string m_strFontName = null; // Alternate font
        public static int m_iFontSize = 0;	// Alternate font size


        [return:MarshalAs(UnmanagedType.U1)]
        public static bool IsLocalized() {
            return (0 == m_hDllLang) ? false : true;
        }
        /// <summary>
        /// The caption text comes from the string resource with the given ID and is applied by
        /// UiCtrl, so changing the resource text changes the caption without touching this call.
        /// </summary>
        public static void SetCtrlCaptionIds(Control ctrl, int idsCaption) {
            UiCtrl.SetCtrlCaption(ctrl, RsrcUtl.StringRsrc(idsCaption));
        }
        // overloads for ListBox and ComboBox

        public static void CtrlAddItemIds(ListBox lb, int idsCaption, int itemData) {
            UiCtrl.CtrlAddItem(lb, RsrcUtl.StringRsrc(idsCaption), itemData);
        }
        /// <summary>
        /// Same lookup as the overload above, but no item data goes to UiCtrl.
        /// </summary>
        public static void CtrlAddItemIds(ListBox lb, int idsCaption) {
            UiCtrl.CtrlAddItem(lb, RsrcUtl.StringRsrc(idsCaption));
        }
        /// <summary>
        /// ComboBox version of the resolve-then-add pattern, passing itemData through unchanged.
        /// </summary>
        public static void CtrlAddItemIds(ComboBox cb, int idsCaption, int itemData) {
            UiCtrl.CtrlAddItem(cb, RsrcUtl.StringRsrc(idsCaption), itemData);
        }
        public static void CtrlAddItemIds(ComboBox cb, int idsCaption) {
            UiCtrl.CtrlAddItem(cb, RsrcUtl.StringRsrc(idsCaption));
        }

        /// <summary>
        /// ListBox and ComboBox both derive from ListControl, so C# overload resolution picks the
        /// more specific overloads above for those types. This version is chosen only when the
        /// argument's static type is ListControl or another ListControl subclass.
        /// </summary>
        public static void CtrlAddItemIds(ListControl ctrl, int idsCaption, int itemData) {
            UiCtrl.CtrlAddItem(ctrl, RsrcUtl.StringRsrc(idsCaption), itemData);
        }
        /// <summary>
        /// Fallback for ListControl arguments with no item data, resolving the text the same way.
        /// </summary>
        public static void CtrlAddItemIds(ListControl ctrl, int idsCaption) {
            UiCtrl.CtrlAddItem(ctrl, RsrcUtl.StringRsrc(idsCaption));
        }

    } //Module 
} //Namespace
