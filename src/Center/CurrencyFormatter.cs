/*
 * Formats money amounts using the conventions of a culture picked by ISO 4217 currency code. The
 * constructor parses the embedded culturesText table once into a code-to-culture map. For each
 * code it keeps the first line whose culture name matches the pattern and is accepted by
 * CultureInfo on the running platform. FormatCurrency only reads that map. A known code gets the
 * culture's currency format, and an unknown one gets the amount in the current culture's default
 * number format followed by a space and the code.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Globalization;

namespace DalriVex.Center
{
    /// <summary>
    /// Instances are independent and nothing is held statically. Each instance builds its own map
    /// from its own culturesText, so creating several repeats the parsing and the CultureInfo
    /// construction. The map is filled only in the constructor and never changed afterwards, so
    /// FormatCurrency only reads it.
    /// </summary>
    public class CurrencyFormatter
    {
        /// <summary>
        /// Each line gives the currency code first, then a culture name, separated by a tab or by
        /// spaces. Anything after the culture name is ignored.
        /// </summary>
        public string culturesText = "AED\tar-AE\tUnited Arab Emirates dirham\t United Arab Emirates\tАрабский (ОАЭ)\r\n" +
                                     "AFN prs-AF Afghan afghani Afghanistan    Дари(Афганистан)\r\n" +
                                     "AFN ps-AF Afghan afghani Afghanistan    Пушту(Афганистан)\r\n" +
                                     "ALL sq-AL Albanian lek Albania    Албанский(Албания)\r\n" +
                                     "AMD hy-AM Armenian dram Armenia    Армянский(Армения)\r\n" +
                                     "ARS es-AR Argentine peso Argentina  Испанский(Аргентина)\r\n" +
                                     "AUD en-AU Australian dollar Australia, Christmas Island(CX),  Cocos(Keeling) Islands(CC),  Heard and McDonald Islands(HM),  Kiribati(KI),  Nauru(NR),  Norfolk Island(NF),  Tuvalu(TV), and Australian Antarctic Territory    Английский(Австралия)\r\n" +
                                     "AZN az-Latn-AZ Azerbaijani manat Azerbaijan Азербайджанский(латиница, Азербайджан)\r\n" +
                                     "BAM hr-BA Bosnia and Herzegovina convertible mark  Bosnia and Herzegovina Хорватский(латиница, Босния и Герцеговина)\r\n" +
                                     "BDT bn-BD Bangladeshi taka Bangladesh Бенгальский(Бангладеш)\r\n" +
                                     "BGN bg-BG Bulgarian lev Bulgaria   Болгарский(Болгария)\r\n" +
                                     "BHD ar-BH Bahraini dinar Bahrain    Арабский(Бахрейн)\r\n" +
                                     "BND ms-BN Brunei dollar Brunei, auxiliary in  Singapore(SG)   Малайский(Бруней, Дар-эс-Салам)\r\n" +
                                     "BOB es-BO Boliviano    Bolivia Испанский(Боливия)\r\n" +
                                     "BRL pt-BR Brazilian real Brazil Португальский(Бразилия)\r\n" +
                                     "BWP tn-BW Botswana pula Botswana   Тсвана(Ботсвана)\r\n" +
                                     "BYR be-BY Belarusian ruble Belarus    Белорусский(Беларусь)\r\n" +
                                     "BZD en-BZ Belize dollar Belize Английский(Белиз)\r\n" +
                                     "CAD en-CA Canadian dollar Canada Английский(Канада)\r\n" +
                                     "CDF fr-CD Congolese franc Democratic Republic of Congo Французский(Конго[ДРК])\r\n" +
                                     "CHF de-CH Swiss franc Switzerland, Liechtenstein (LI)Немецкий(Швейцария)\r\n" +
                                     "CLP es - CL   Chilean peso     Chile  Испанский(Чили)\r\n" +
                                     "CNY zh - CN   Chinese yuan     China  Китайский(упрощенное письмо, КНР)\r\n" +
                                     "COP es - CO   Colombian peso   Colombia   Испанский(Колумбия)\r\n" +
                                     "CRC es - CR   Costa Rican colon    Costa Rica Испанский(Коста - Рика)\r\n" +
                                     "CZK cs - CZ   Czech koruna     Czech Republic Чешский(Чешская Республика)\r\n" +
                                     "DKK da - DK   Danish krone     Denmark, Faroe Islands(FO), Greenland(GL)  Датский(Дания)\r\n" +
                                     "DOP es - DO   Dominican peso   Dominican Republic Испанский(Доминиканская республика)\r\n" +
                                     "DZD ar - DZ   Algerian dinar   Algeria    Арабский(Алжир)\r\n" +
                                     "EGP ar - EG   Egyptian pound   Egypt, auxiliary in Gaza Strip Арабский(Египет)\r\n" +
                                     "EUR de - DE   Euro     Andorra(AD), Austria(AT), Belgium(BE), Cyprus(CY) except  Northern Cyprus, Estonia(EE), Finland(FI), France(FR), Germany(DE), Greece(GR), Guadeloupe(GP), Ireland(IE), Italy(IT), Kosovo, Latvia(LV), Luxembourg(LU), Malta(MT), Martinique(MQ), Mayotte(YT), Monaco(MC), Montenegro(ME), Netherlands(NL), Portugal(PT), Reunion(RE), San Marino(SM), Saint Barthélemy(BL), Slovakia(SK), Slovenia(SI), Spain(ES), Saint Pierre and Miquelon(PM), Vatican City(VA); see Eurozone    Немецкий(Германия)\r\n" +
                                     "GBP en-GB Pound sterling United Kingdom, the Isle of Man(IM, see Manx pound),  Jersey(JE, see Jersey pound), Guernsey(GG, see Guernsey pound),  South Georgia and the South Sandwich Islands(GS),  British Indian Ocean Territory(IO) (also uses USD),  Tristan da Cunha(SH-TA), and British Antarctic Territory    Английский(Великобритания)\r\n" +
                                     "GEL ka-GE Georgian lari Georgia(country) (except Abkhazia(GE-AB) and South Ossetia)\tГрузинское письмо(Грузия)\r\n" +
                                     "GTQ es-GT Guatemalan quetzal Guatemala  Испанский(Гватемала)\r\n" +
                                     "HKD zh-HK Hong Kong dollar     Hong Kong, Macao (MO)Китайский(традиционное письмо, Гонконг(ОАР))\r\n" +
                                     "HNL es - HN   Honduran lempira     Honduras   Испанский(Гондурас)\r\n" +
                                     "HRK hr - HR   Croatian kuna    Croatia    Хорватский(Хорватия)\r\n" +
                                     "HTG fr - HT   Haitian gourde   Haiti  Французский(Гаити)\r\n" +
                                     "HUF hu - HU   Hungarian forint     Hungary    Венгерский(Венгрия)\r\n" +
                                     "IDR id - ID   Indonesian rupiah    Indonesia  Индонезийский(Индонезия)\r\n" +
                                     "ILS he - IL   Israeli new shekel   Israel, State of Palestine(PS)[8]    Иврит(Израиль)\r\n" +
                                     "INR hi - IN   Indian rupee     India  Хинди(Индия)\r\n" +
                                     "IQD ar - IQ   Iraqi dinar  Iraq   Арабский(Ирак)\r\n" +
                                     "IRR fa - IR   Iranian rial     Iran   Персидский\r\n" +
                                     "ISK is- IS   Icelandic króna  Iceland    Исландский(Исландия)\r\n" +
                                     "JMD en - JM   Jamaican dollar  Jamaica    Английский(Ямайка)\r\n" +
                                     "JOD ar - JO   Jordanian dinar  Jordan, auxiliary in West Bank Арабский(Иордания)\r\n" +
                                     "JPY ja - JP   Japanese yen     Japan  Японский(Япония)\r\n" +
                                     "KES sw - KE   Kenyan shilling  Kenya  Суахили(Кения)\r\n" +
                                     "KGS ky - KG   Kyrgyzstani som  Kyrgyzstan Киргизский(Киргизия)\r\n" +
                                     "KHR km - KH   Cambodian riel   Cambodia   Кхмерский(Камбоджа)\r\n" +
                                     "KRW ko - KR   South Korean won     South Korea    Корейский(Корея)\r\n" +
                                     "KWD ar - KW   Kuwaiti dinar    Kuwait Арабский(Кувейт)\r\n" +
                                     "KZT kk - KZ   Kazakhstani tenge    Kazakhstan Казахский(Казахстан)\r\n" +
                                     "LAK lo - LA   Lao kip  Laos   Лаосский(Лаосская Народно - Демократическая Республика)\r\n" +
                                     "LBP ar - LB   Lebanese pound   Lebanon    Арабский(Ливан)\r\n" +
                                     "LTL lt - LT   Lithuanian litas     Lithuania  Литовский(Литва)\r\n" +
                                     "LYD ar - LY   Libyan dinar     Libya  Арабский(Ливия)\r\n" +
                                     "MAD ar - MA   Moroccan dirham  Morocco    Арабский(Марокко)\r\n" +
                                     "MDL ro - MD   Moldovan leu     Moldova(except  Transnistria) Румынский(Молдова)\r\n" +
                                     "MKD mk - MK   Macedonian denar     Macedonia  Македонский(Бывшая Югославская Республика Македония)\r\n" +
                                     "MMK my - MM   Myanmar kyat     Myanmar    Бирманский(Мьянма)\r\n" +
                                     "MNT mn - MN   Mongolian tugrik     Mongolia   Монгольский(кириллица, Монголия)\r\n" +
                                     "MOP zh - MO   Macanese pataca  Macao  Китайский(традиционное письмо, Макао(ОАР))\r\n" +
                                     "MVR dv - MV   Maldivian rufiyaa    Maldives   Мальдивский(Мальдивы)\r\n" +
                                     "MXN es - MX   Mexican peso     Mexico Испанский(Мексика)\r\n" +
                                     "MYR en - MY   Malaysian ringgit    Malaysia   Английский(Малайзия)\r\n" +
                                     "NGN ha - Latn - NG  Nigerian naira   Nigeria    Хауса(латиница, Нигерия)\r\n" +
                                     "NGN ig - NG   Nigerian naira   Nigeria    Игбо(Нигерия)\r\n" +
                                     "NGN yo - NG   Nigerian naira   Nigeria    Йоруба(Нигерия)\r\n" +
                                     "NIO es - NI   Nicaraguan córdoba   Nicaragua  Испанский(Никарагуа)\r\n" +
                                     "NOK nb - NO   Norwegian krone  Norway, Svalbard and  Jan Mayen(SJ), Bouvet Island(BV), Queen Maud Land, Peter I Island    Норвежский(букмол, Норвегия)\r\n" +
                                     "NPR ne - NP   Nepalese rupee     Nepal    Непальский(Непал)\r\n" +
                                     "NZD en - NZ   New Zealand dollar   New Zealand, Cook Islands(CK), Niue(NU), Pitcairn(PN; see also Pitcairn Islands dollar),  Tokelau(TK), Ross Dependency  Английский(Новая Зеландия)\r\n" +
                                     "OMR ar-OM Omani rial Oman   Арабский(Оман)\r\n" +
                                     "PAB es-PA Panamanian balboa Panama Испанский(Панама)\r\n" +
                                     "PEN es-PE Peruvian nuevo sol   Peru Испанский(Перу)\r\n" +
                                     "PHP en-PH Philippine peso Philippines    Английский(Республика Филиппины)\r\n" +
                                     "PKR pa-Arab-PK Pakistani rupee Pakistan   Панджаби(Пакистан)\r\n" +
                                     "PKR sd-Arab-PK Pakistani rupee Pakistan   Синдхи(Пакистан)\r\n" +
                                     "PKR ur-PK Pakistani rupee Pakistan   Урду(Исламская Республика Пакистан)\r\n" +
                                     "PLN pl-PL Polish złoty Poland Польский(Польша)\r\n" +
                                     "PYG es-PY Paraguayan guaraní Paraguay   Испанский(Парагвай)\r\n" +
                                     "QAR ar-QA Qatari riyal Qatar  Арабская(Катар)\r\n" +
                                     "RON ro-RO Romanian new leu Romania    Румынский(Румыния)\r\n" +
                                     "RSD sr-Latn-RS Serbian dinar Serbia Сербский(латиница, Сербия)\r\n" +
                                     "RUB ru-RU Russian ruble Russia, Abkhazia (GE - AB), South Ossetia, Crimea Русский(Россия)\r\n" +
                                     "RWF rw - RW   Rwandan franc    Rwanda Киньяруанда(Руанда)\r\n" +
                                     "SAR ar - SA   Saudi riyal  Saudi Arabia   Арабский(Саудовская Аравия)\r\n" +
                                     "SEK sv - SE   Swedish krona / kronor     Sweden Шведский(Швеция)\r\n" +
                                     "SGD zh - SG   Singapore dollar     Singapore, auxiliary in  Brunei(BN)   Китайский(упрощенное письмо, Сингапур)\r\n" +
                                     "SOS so - SO   Somali shilling  Somalia(except  Somaliland)   Сомали(Сомали)\r\n" +
                                     "SYP ar - SY   Syrian pound     Syria  Арабский(Сирия)\r\n" +
                                     "THB th - TH   Thai baht    Thailand   Тайский(Таиланд)\r\n" +
                                     "TJS tg - Cyrl - TJ  Tajikistani somoni   Tajikistan Таджикский(кириллица, Таджикистан)\r\n" +
                                     "TMT tk - TM   Turkmenistani manat  Turkmenistan   Туркменский(Туркменистан)\r\n" +
                                     "TND ar - TN   Tunisian dinar   Tunisia    Арабский(Тунис)\r\n" +
                                     "TRY tr - TR   Turkish lira     Turkey, Northern Cyprus   Турецкий(Турция)\r\n" +
                                     "TTD en - TT   Trinidad and Tobago dollar   Trinidad and Tobago    Английский(Тринидад и Тобаго)\r\n" +
                                     "TWD zh - TW   New Taiwan dollar    Taiwan Китайский(традиционное письмо, Тайвань)\r\n" +
                                     "UAH uk - UA   Ukrainian hryvnia    Ukraine    Украинский(Украина)\r\n" +
                                     "USD en - US   United States dollar     United States, American Samoa(AS), Barbados(BB)(as well as Barbados Dollar), Bermuda(BM)(as well as Bermudian Dollar), British Indian Ocean Territory(IO)(also uses GBP), British Virgin Islands(VG), Caribbean Netherlands(BQ - Bonaire, Sint Eustatius and Saba), Ecuador(EC), El Salvador(SV), Guam(GU), Haiti(HT), Marshall Islands(MH), Federated States of Micronesia(FM), Northern Mariana Islands(MP), Palau(PW), Panama(PA), Puerto Rico(PR), Timor - Leste(TL), Turks and Caicos Islands(TC), U.S.Virgin Islands(VI), Zimbabwe(ZW)  Английский(США)\r\n" +
                                     "UYU es - UY   Uruguayan peso   Uruguay    Испанский(Уругвай)\r\n" +
                                     "UZS uz - Cyrl - UZ  Uzbekistan som   Uzbekistan Узбекский(кириллица, Узбекистан)\r\n" +
                                     "UZS uz - Latn - UZ  Uzbekistan som   Uzbekistan Узбекский(латиница, Узбекистан)\r\n" +
                                     "VEF es - VE   Venezuelan bolívar   Venezuela  Испанский(Боливарийская Республика Венесуэла)\r\n" +
                                     "VND vi - VN   Vietnamese dong  Vietnam    Вьетнамский(Вьетнам)\r\n" +
                                     "XAF fr - CM   CFA franc BEAC   Cameroon(CM), Central African Republic(CF), Republic of the Congo(CG), Chad(TD), Equatorial Guinea(GQ), Gabon(GA)   Французский(Камерун)\r\n" +
                                     "XCD en - 029  East Caribbean dollar    Anguilla(AI), Antigua and Barbuda(AG), Dominica(DM), Grenada(GD), Montserrat(MS), Saint Kitts and Nevis(KN), Saint Lucia(LC), Saint Vincent and the Grenadines(VC)  Английский(Карибские о - ва)\r\n" +
                                     "XOF fr - CI CFA franc BCEAO  Benin(BJ), Burkina Faso(BF), Côte d'Ivoire (CI),  Guinea-Bissau (GW),  Mali (ML),  Niger (NE),  Senegal (SN),  Togo (TG) Французский (Кот-д'Ивуар)\r\n" +
                                     "YER ar-YE Yemeni rial Yemen Арабский(Йемен)\r\n" +
                                     "ZAR af-ZA South African rand  South Africa Африкаанс(Южная Африка)";

        /// <summary>
        /// Maps a three-letter uppercase code to its culture. Keys use the dictionary's default
        /// case-sensitive comparer, so "usd" does not find the "USD" entry and takes the plain
        /// fallback. A code can be absent for two reasons: no line names it, or every line for it
        /// was rejected by CultureInfo.
        /// </summary>
        Dictionary<string, CultureInfo> cultures;


        /// <summary>
        /// The table comes from the culturesText field, whose initializer runs before this body. A
        /// value set through an object initializer, or assigned later, arrives after the map is
        /// built and has no effect on it. A different table therefore has to be placed in the
        /// field's declaration. Construction walks every line once and creates one CultureInfo per
        /// matched line.
        /// </summary>
        public CurrencyFormatter()
        {
            cultures = new Dictionary<string, CultureInfo>();

            // Splitting on '\n' alone leaves a trailing '\r' on every line except the last. The
            // pattern is anchored only at the start and stops at the culture name, so that '\r'
            // never reaches the culture string.
            foreach (var cultureText in culturesText.Split(new char[] { '\n' }))
            {
                // Only the AED line is tab-separated and some names have spaces around their hyphens,
                // so the code and the name are matched: "CLP es - CL   Chilean peso" gives the key
                // "CLP" and the culture "es-CL".
                var match = Regex.Match(cultureText, @"^([A-Z]{3})\s+([A-Za-z]+(?:\s*-\s*[A-Za-z0-9]+)*)");
                // Lines that do not match are skipped without a log entry. A code whose only line
                // is malformed therefore ends up without a culture and uses the fallback format.
                if (!match.Success)
                    continue;
                // Pairs the code with the culture name after all whitespace is removed. "EUR de -
                // DE   Euro" gives "de-DE", and "ISK is- IS" gives "is-IS". "NGN ha - Latn - NG
                // Nigerian naira" gives "ha-Latn-NG" because the repeated hyphen group also takes
                // a script part. "XCD en - 029" gives "en-029" since the later parts allow digits.
                // The group stops before "   Euro" because no hyphen follows those spaces.
                var arrText = new[] { match.Groups[1].Value, Regex.Replace(match.Groups[2].Value, @"\s", string.Empty) };
                // A name that CultureInfo does not accept throws. The empty catch skips that line,
                // and its code then uses the plain fallback in FormatCurrency.
                try
                {
                    // Created before the duplicate check. A rejected name on a later line for an
                    // already mapped code is therefore dropped without the warning, while an
                    // accepted one reaches the else branch.
                    var culture = new CultureInfo(arrText[1]);
                    // The first accepted line wins. AFN, NGN, PKR and UZS each appear on more than
                    // one line, so every accepted later line for them logs the warning with its
                    // full text and keeps the earlier culture. For example, NGN stays ha-Latn-NG
                    // if that name is accepted; otherwise ig-NG becomes its entry.
                    if (!cultures.ContainsKey(arrText[0]))
                        cultures.Add(arrText[0], culture);
                    else
                        Debug.LogWarning(string.Format("ERROR in load cultures. {0} is have multiply cultures: {1}", arrText[0], cultureText));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Uses the standard "c" format, which takes the symbol, separators, symbol position and
        /// number of decimals from the mapped culture rather than from the code. For example, "USD"
        /// maps to en-US and turns 1234.5 into "$1,234.50", while "EUR" maps to de-DE and gives
        /// "1.234,50 €". The amount is rounded to that culture's currency decimal digits.
        /// </summary>
        public string FormatCurrency(string isoCurrency, double amount)
        {
            // An unmapped code such as "XYZ" with 1234.5 gives "1234.5 XYZ" when the current
            // culture uses a period decimal separator. The fallback applies no rounding or
            // grouping and appends the code exactly as given. A null code throws
            // ArgumentNullException from ContainsKey.
            if (cultures.ContainsKey(isoCurrency))
                return amount.ToString("c", cultures[isoCurrency]);
            else
                return amount.ToString() + " " + isoCurrency;
        }
    }
}
