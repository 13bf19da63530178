/*
 * Supplies the two fixed sets of store markets the program offers, one of 42 regions and one of 30
 * further regions. Each method builds a fresh list on every call, pairing a display name read from
 * the resource strings with a hard-coded language-region code. The trailing region part of each
 * code becomes that Market's Region, so entries that share a language, such as the three
 * German-language codes, still map to distinct regions. Neither method takes input or holds state,
 * so callers can call them repeatedly and get independent copies.
 */
using System.Collections.Generic;
using XboxDownload.Helpers.Resources;

namespace XboxDownload.Models.Store
{
    /// <summary>
    /// Static and stateless; the two builders share no entries, and no code appears in both lists,
    /// so a caller that concatenates them gets no duplicate codes.
    /// </summary>
    public static class MarketBuilder
    {
        /// <summary>
        /// 获取所有市场地区
        /// </summary>
        public static IEnumerable<Market> BuildMarket()
        {
            // Entries run in alphabetical order of their English resource keys rather than by
            // code, and callers receive them in exactly this order. Each Name comes from
            // ResourceHelper.GetString when the entry is constructed, so the text is whatever the
            // resource lookup returns at the moment of the call; Code is init-only and fixed after
            // that. Region is derived rather than stored: "es-AR" gives "AR" and "zh-HK" gives
            // "HK", since everything through the last hyphen is dropped. Adding a market means
            // adding one line here with a matching resource key.
            List<Market> markets =
            [
                new() { Name = ResourceHelper.GetString("Store.Region.Argentina"), Code = "es-AR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Australia"), Code = "en-AU" },
                new() { Name = ResourceHelper.GetString("Store.Region.Austria"), Code = "de-AT" },
                new() { Name = ResourceHelper.GetString("Store.Region.Belgium"), Code = "nl-BE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Brazil"), Code = "pt-BR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Canada"), Code = "en-CA" },
                new() { Name = ResourceHelper.GetString("Store.Region.Chile"), Code = "es-CL" },
                new() { Name = ResourceHelper.GetString("Store.Region.China"), Code = "zh-CN" },
                new() { Name = ResourceHelper.GetString("Store.Region.Colombia"), Code = "es-CO" },
                new() { Name = ResourceHelper.GetString("Store.Region.CzechRepublic"), Code = "cs-CZ" },
                new() { Name = ResourceHelper.GetString("Store.Region.Denmark"), Code = "da-DK" },
                new() { Name = ResourceHelper.GetString("Store.Region.Finland"), Code = "fi-FI" },
                new() { Name = ResourceHelper.GetString("Store.Region.France"), Code = "fr-FR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Germany"), Code = "de-DE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Greece"), Code = "el-GR" },
                new() { Name = ResourceHelper.GetString("Store.Region.HongKongSar"), Code = "zh-HK" },
                new() { Name = ResourceHelper.GetString("Store.Region.Hungary"), Code = "hu-HU" },
                new() { Name = ResourceHelper.GetString("Store.Region.India"), Code = "en-IN" },
                new() { Name = ResourceHelper.GetString("Store.Region.Ireland"), Code = "en-IE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Israel"), Code = "he-IL" },
                new() { Name = ResourceHelper.GetString("Store.Region.Italy"), Code = "it-IT" },
                new() { Name = ResourceHelper.GetString("Store.Region.Japan"), Code = "ja-JP" },
                new() { Name = ResourceHelper.GetString("Store.Region.Korea"), Code = "ko-KR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Mexico"), Code = "es-MX" },
                new() { Name = ResourceHelper.GetString("Store.Region.Netherlands"), Code = "nl-NL" },
                new() { Name = ResourceHelper.GetString("Store.Region.NewZealand"), Code = "en-NZ" },
                new() { Name = ResourceHelper.GetString("Store.Region.Norway"), Code = "nb-NO" },
                new() { Name = ResourceHelper.GetString("Store.Region.Poland"), Code = "pl-PL" },
                new() { Name = ResourceHelper.GetString("Store.Region.Portugal"), Code = "pt-PT" },
                new() { Name = ResourceHelper.GetString("Store.Region.Russia"), Code = "ru-RU" },
                new() { Name = ResourceHelper.GetString("Store.Region.SaudiArabia"), Code = "ar-SA" },
                new() { Name = ResourceHelper.GetString("Store.Region.Singapore"), Code = "en-SG" },
                new() { Name = ResourceHelper.GetString("Store.Region.Slovakia"), Code = "sk-SK" },
                new() { Name = ResourceHelper.GetString("Store.Region.SouthAfrica"), Code = "en-ZA" },
                new() { Name = ResourceHelper.GetString("Store.Region.Spain"), Code = "es-ES" },
                new() { Name = ResourceHelper.GetString("Store.Region.Sweden"), Code = "sv-SE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Switzerland"), Code = "de-CH" },
                new() { Name = ResourceHelper.GetString("Store.Region.Taiwan"), Code = "zh-TW" },
                new() { Name = ResourceHelper.GetString("Store.Region.Turkey"), Code = "tr-TR" },
                new() { Name = ResourceHelper.GetString("Store.Region.UnitedArabEmirates"), Code = "ar-AE" },
                new() { Name = ResourceHelper.GetString("Store.Region.UnitedKingdom"), Code = "en-GB" },
                new() { Name = ResourceHelper.GetString("Store.Region.UnitedStates"), Code = "en-US" },
            ];
            // Returns the concrete List typed as IEnumerable; a new list and new Market objects
            // are made on each call, so changes a caller makes to one result do not carry over to
            // later calls.
            return markets;
        }

        /// <summary>
        /// 获取所有市场地区2
        /// </summary>
        public static IEnumerable<Market> BuildMarket2()
        {
            // Thirty further regions, again alphabetical by English key. Several codes use English
            // for the language part, as in "en-RS", "en-QA" and "en-NG", and Kazakhstan uses
            // "ru-KZ"; only the part after the hyphen feeds Region, so these still yield "RS",
            // "QA", "NG" and "KZ". Nine entries share the "ar" language prefix, and each still
            // gets its own Region value.
            List<Market> nonOptimized = new()
            {
                new() { Name = ResourceHelper.GetString("Store.Region.Algeria"), Code = "ar-DZ" },
                new() { Name = ResourceHelper.GetString("Store.Region.Bahrain"), Code = "ar-BH" },
                new() { Name = ResourceHelper.GetString("Store.Region.Bangladesh"), Code = "en-BD" },
                new() { Name = ResourceHelper.GetString("Store.Region.Bulgaria"), Code = "bg-BG" },
                new() { Name = ResourceHelper.GetString("Store.Region.CostaRica"), Code = "es-CR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Egypt"), Code = "ar-EG" },
                new() { Name = ResourceHelper.GetString("Store.Region.Guatemala"), Code = "es-GT" },
                new() { Name = ResourceHelper.GetString("Store.Region.Iceland"), Code = "is-IS" },
                new() { Name = ResourceHelper.GetString("Store.Region.Indonesia"), Code = "id-ID" },
                new() { Name = ResourceHelper.GetString("Store.Region.Iraq"), Code = "ar-IQ" },
                new() { Name = ResourceHelper.GetString("Store.Region.Jordan"), Code = "ar-JO" },
                new() { Name = ResourceHelper.GetString("Store.Region.Kazakhstan"), Code = "ru-KZ" },
                new() { Name = ResourceHelper.GetString("Store.Region.Kenya"), Code = "en-KE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Kuwait"), Code = "ar-KW" },
                new() { Name = ResourceHelper.GetString("Store.Region.Liechtenstein"), Code = "de-LI" },
                new() { Name = ResourceHelper.GetString("Store.Region.Malaysia"), Code = "en-MY" },
                new() { Name = ResourceHelper.GetString("Store.Region.Mauritania"), Code = "ar-MR" },
                new() { Name = ResourceHelper.GetString("Store.Region.Nigeria"), Code = "en-NG" },
                new() { Name = ResourceHelper.GetString("Store.Region.Oman"), Code = "ar-OM" },
                new() { Name = ResourceHelper.GetString("Store.Region.Pakistan"), Code = "en-PK" },
                new() { Name = ResourceHelper.GetString("Store.Region.Peru"), Code = "es-PE" },
                new() { Name = ResourceHelper.GetString("Store.Region.Philippines"), Code = "en-PH" },
                new() { Name = ResourceHelper.GetString("Store.Region.Qatar"), Code = "en-QA" },
                new() { Name = ResourceHelper.GetString("Store.Region.Romania"), Code = "ro-RO" },
                new() { Name = ResourceHelper.GetString("Store.Region.Serbia"), Code = "en-RS" },
                new() { Name = ResourceHelper.GetString("Store.Region.Thailand"), Code = "th-TH" },
                new() { Name = ResourceHelper.GetString("Store.Region.TrinidadAndTobago"), Code = "en-TT" },
                new() { Name = ResourceHelper.GetString("Store.Region.Tunisia"), Code = "ar-TN" },
                new() { Name = ResourceHelper.GetString("Store.Region.Ukraine"), Code = "uk-UA" },
                new() { Name = ResourceHelper.GetString("Store.Region.Vietnam"), Code = "vi-VN" },
            };
            // Built with collection-initializer syntax rather than the collection expression used
            // above, but the result is the same: a fresh List of new Market objects, returned as
            // IEnumerable.
            return nonOptimized;
        }
    }
}
