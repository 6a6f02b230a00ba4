/*
 * Builds the HTML body of a mail that hands over a solution, with German, Russian or English text
 * chosen from the current UI language. The caller's query is percent-encoded once and then placed
 * into two links: a custom-scheme URL with a wigjob parameter, and an Android intent URL that
 * carries the same value as the string extra S.wigjob. The process and sqName values appear only
 * in the visible link text. All three variants repeat the same layout, so a layout change has to
 * be made in each branch.
 */
using System;
using System.Globalization;
using TorroVik.Utils.Resources;

namespace TorroVik.WigWizard.Helper
{
    public class MailText
    {
        /// <summary>
        /// Returns the finished HTML string; nothing is sent or written here. query must not be
        /// null, because Uri.EscapeDataString throws ArgumentNullException for null.
        /// </summary>
        public static string getMailText(string process, string sqName, string query)
        {
            // Escaping is needed because the value sits inside URLs. For example "a b&c;d" becomes
            // "a%20b%26c%3Bd", so the & cannot start a new parameter in the custom-scheme link and
            // the ; cannot end the S.wigjob field of the intent URL early. Non-ASCII characters
            // are percent-encoded as well.
            query = Uri.EscapeDataString(query);
            // Every switch branch, including default, assigns this, so it is definitely assigned
            // at the return.
            string description;
            // TwoLetterISOLanguageName drops the region, so de-DE, de-AT and de-CH all take the
            // German branch and ru-RU takes the Russian one. Every other language, for example
            // en-US, fr-FR or the invariant culture's "iv", gets the English text. Only the UI
            // culture is consulted, not CurrentCulture.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                // German text. The meta tag declares UTF-8 as the document's encoding, which the
                // umlauts and ß here and the Cyrillic in the next branch depend on.
                case "de":
                    // The first link uses a custom URL scheme with query as its wigjob parameter.
                    // The second link names the scheme and package inside the Intent fragment and
                    // passes query as the S.wigjob extra. The text then tells the reader to open
                    // an attached html file if a link fails, but this method does not create that
                    // file.
                    description = "<html>" +
                                    "<head>" + "\n" +
                                    "<meta charset=\"UTF-8\">" + "\n" +
                                    "\n" +
                                    "</head>" +
                                    "<body>" +
                                    "<div class=WordSection1>" +
                                        "<p class=MsoNormal><span style='font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Lieber TorroVik User, </span></p>" + 
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "du hast eine Torvavel Schweißlösung bekommen. Um diese in deiner TorroVik APP zu öffnen bitte auf den folgenden Link klicken. " +
                                        "</span></p>" + 
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'> " + 
                                        "<a href=\"torvavelwelding://solution?wigjob=" + query + "\">" + 
                                                "iOS " + process + " Schweißlösung für " + sqName + "</a><br><br> " +
                                        "<a href=\"intent://torrovik/#Intent;scheme=com.torvavel.torrovik;package=com.torvavel.torrovik;S.wigjob=" + query  + ";end\">" +
                                                 "Android " + process + " Schweißlösung für " + sqName + "</a>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "Sollte der Link nicht funktionieren, bitte das angefügte html File öffnen und dort dem Link folgen.&nbsp; " +
                                        "</span></p>" + 
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "Wenn du die TorroVik APP noch nicht installiert hast, findest du hier die " + 
                                        "<a href=\"https://play.google.com/store/apps/details?id=com.torvavel.torrovik\">Android</a>" +
                                        " oder die <a href=\"https://itunes.apple.com/us/app/torvavel-torrovik/id1272141255\">iOS</a>" +
                                        " Version. " +
                                        "</span></p>" + 
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "Liebe Grüße," +
                                        "</span></p>" + 
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "Dein Torvavel Perfect Welding Team&nbsp; " +
                                        "</span></p>" +
                                        "<p class=MsoNormal>&nbsp;</p>" +
                                    "</div>" +
                                    "</body>" +
                                "</html>";
                    // Leaves the switch; C# rejects falling through into the next case without it.
                    break;
                // Russian text with the same structure and the same two links as the German
                // branch. Only the wording around process and sqName differs, and in the link
                // labels process is followed by a hyphenated suffix.
                case "ru":
                    description = " <html>" +
                                    "<head>" + "\n" +
                                    "<meta charset=\"UTF-8\">" + "\n" +
                                    "\n" +
                                    "</head>" +
                                    "<body>" +
                                    "<div class=WordSection1>" +
                                        "<p class=MsoNormal><span style='font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Уважаемый пользователь TorroVik, </span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "Вы получили решение по сварке для Torvavel TorroVik. Чтобы открыть параметры режима сварки в приложении TorroVik пройдите по ссылке ниже" +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'> " +
                                        "<a href=\"torvavelwelding://solution?wigjob=" + query + "\">" +
                                                "iOS " + process + "-процесс для " + sqName + "</a><br><br> " +
                                        "<a href=\"intent://torrovik/#Intent;scheme=com.torvavel.torrovik;package=com.torvavel.torrovik;S.wigjob=" + query + ";end\">" +
                                                 "Android " + process + "-процесс для " + sqName + "</a>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "Если ссылка не открывается, откройте приложенный html-файл и попробуйте открыть ссылку из него.&nbsp; " +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "Если приложения TorroVik нет на вашем устройстве, установите последнюю версию для Android " +
                                        "<a href=\"https://play.google.com/store/apps/details?id=com.torvavel.torrovik\">Android</a>" +
                                        " или iOS <a href=\"https://itunes.apple.com/us/app/torvavel-torrovik/id1272141255\">iOS</a>" +
                                        " " +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "С уважением," +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "Команда Torvavel Perfect Welding&nbsp; " +
                                        "</span></p>" +
                                        "<p class=MsoNormal>&nbsp;</p>" +
                                    "</div>" +
                                    "</body>" +
                                "</html>";
                    break;
                // English fallback for every language other than de and ru, so supporting another
                // language means adding a case with its own full copy of the markup.
                default:
                    description = "<html>" +
                                    "<head>" + "\n" +
                                    "<meta charset=\"UTF-8\">" + "\n" +
                                    "\n" +
                                    "</head>" +
                                    "<body>" +
                                    "<div class=WordSection1>" +
                                        "<p class=MsoNormal><span style='font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Dear TorroVik user, </span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "You did receive a Torvavel weld solution. To open the solution in TorroVik please follow the link below." +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'> " +
                                        "<a href=\"torvavelwelding://solution?wigjob=" + query + "\">" +
                                                "iOS " + process + " weld solution for " + sqName + "</a><br><br> " +
                                        "<a href=\"intent://torrovik/#Intent;scheme=com.torvavel.torrovik;package=com.torvavel.torrovik;S.wigjob=" + query + ";end\">" +
                                                 "Android " + process + " weld solution for " + sqName + "</a>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "In case this link is not working, please open the attached html file and follow the link there.&nbsp; " +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>" +
                                        "If you have not yet installed TorroVik please install the latest version for " +
                                        "<a href=\"https://play.google.com/store/apps/details?id=com.torvavel.torrovik\">Android</a>" +
                                        " or <a href=\"https://itunes.apple.com/us/app/torvavel-torrovik/id1272141255\">iOS</a>" +
                                        ". " +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "Kind regards," +
                                        "</span></p>" +
                                        "<p class=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>" +
                                        "Your Torvavel Perfect Welding Team&nbsp; " +
                                        "</span></p>" +
                                        "<p class=MsoNormal>&nbsp;</p>" +
                                    "</div>" +
                                    "</body>" +
                                "</html>";
                    break;
            }

            // Always one of the three variants; no path leaves description null.
            return description;
        }

    }
}
