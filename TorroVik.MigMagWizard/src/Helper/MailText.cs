/*
 * Builds the HTML body of a message that carries a shared weld solution, choosing a German,
 * Russian or English template from the current UI culture. Each template embeds the escaped query
 * twice: once in a custom-scheme link and once in an Android intent link. process and sqName
 * appear in the visible text of both links. The method keeps no state and returns one complete
 * HTML document string.
 */
using System.Globalization;
using System;

namespace TorroVik.MigMagWizard.Helper
{
    public class MailText
    {
        public static string getMailText(string process, string sqName, string query)
        {
            // query must not be null, since Uri.EscapeDataString throws ArgumentNullException on
            // null. Escaping percent-encodes characters such as spaces, quotes, ampersands and
            // semicolons. Left raw, these would end the href attribute early or break the intent's
            // key=value;end syntax that follows S.myextra.
            query = Uri.EscapeDataString(query);

            // Only the two-letter ISO language name is compared. Every regional variant of German
            // or Russian therefore gets that template, and any other language, including the
            // invariant culture, falls through to English. CurrentUICulture is read from the
            // calling thread, so the result depends on which thread calls this method.
            string twoLetter = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string htmlMessage;
            if (twoLetter == "de")
            {
                // The literal is split into chunks at arbitrary points, sometimes inside words or
                // attribute values; only the joined result matters. Edits must keep the escaped
                // double quotes balanced and keep each inserted value inside its href or link
                // text. The meta tag declares UTF-8, which the umlauts and ß here and the Cyrillic
                // text of the next template depend on.
                htmlMessage = "<html><head>\n" +
        "<meta charset=\"UTF-8\">\n\n" +
        "</head><body><div class=WordSection1><p class=MsoNormal><span style='" +
        "font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Lieber Wel" +
        "dConnect User, </span></p><p class=MsoNormal><span style='font-family:" +
        "\"Arial\",sans-serif'>du hast eine Torvavel Schweißlösung bekommen. Um " +
        "diese in deiner TorroVik APP zu öffnen bitte auf den folgenden Link" +
        " klicken. </span></p><p class=MsoNormal><span style='font-family:\"Ari" +
        "al\",sans-serif'> <a href=\"torvavelwelding://solution?item=" + query + "\">iOS " +
        "" + process + " Schweißlösung für " + sqName + "</a><br><br> <a href=\"intent://" +
        "torrovik/#Intent;scheme=com.torvavel.torrovik;package=com.torvavel.w" +
        "eldconnect;S.myextra=" + query + ";end\">Android " + process + " Schweißlösung für " + sqName + "</a><p class=MsoNormal>" +
        "<span style='font-family:\"Arial\",sans-serif'>Sollte der Link nicht fu" +
        "nktionieren, bitte das angefügte html File öffnen und dort dem Link fol" +
        "gen.&nbsp; </span></p><p class=MsoNormal><span style='font-family:\"Ari" +
        "al\",sans-serif'>Wenn du die TorroVik APP noch nicht installiert hast" +
        ", findest du hier die <a href=\"https://play.google.com/store/apps/deta" +
        "ils?id=com.torvavel.torrovik\">Android</a> oder die <a href=\"https://itu" +
        "nes.apple.com/us/app/torvavel-torrovik/idAPP_STORE_ID\">iOS</a> Versio" +
        "n. </span></p><p class=MsoNormal><span lang=EN-US style='font-family:\"" +
        "Arial\",sans-serif'>Liebe Grüße,</span></p><p class=MsoNormal><span lang" +
        "=EN-US style='font-family:\"Arial\",sans-serif'>Dein Torvavel Perfect We" +
        "lding Team&nbsp; </span></p><p class=MsoNormal>&nbsp;</p></div></body></html>";
            }
            else if (twoLetter == "ru")
            {
                // Same structure as the German template: greeting, the two solution links, a note
                // about the attached html file, install links and a closing. The three templates
                // are independent literals, so any change to layout, links or inserted values must
                // be made in each one.
                htmlMessage = " <html><head>\n" +
        "<meta charset=\"UTF-8\">\n\n" +
        "</head><body><div class=WordSection1><p class=MsoNormal><span style='" +
        "font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Уважаемый" +
        " пользователь TorroVik, </span></p><p class=MsoNormal><span style='" +
        "font-family:\"Arial\",sans-serif'>Вы получили решение по сварке для Fr" +
        "onius TorroVik. Чтобы открыть параметры режима сварки в приложении" +
        " TorroVik пройдите по ссылке ниже</span></p><p class=MsoNormal><spa" +
        "n style='font-family:\"Arial\",sans-serif'> <a href=\"torvavelwelding://solution" +
        "?item=" + query + "\">iOS " + process + "-процесс для " + sqName + "</a><br><br> <a " +
        "href=\"intent://torrovik/#Intent;scheme=com.torvavel.torrovik;pack" +
        "age=com.torvavel.torrovik;S.myextra=" + query + ";end\">Android " + process + "-процесс для " + sqName + "</a>" +
        "<p class=MsoNormal><span style='font-family:\"Arial\",sans" +
        "-serif'>Если ссылка не открывается, откройте приложенный html-файл и п" +
        "опробуйте открыть ссылку из него.&nbsp; </span></p><p class=MsoNormal" +
        "><span style='font-family:\"Arial\",sans-serif'>Если приложения WeldCo" +
        "nnect нет на вашем устройстве, установите последнюю версию для Android" +
        " <a href=\"https://play.google.com/store/apps/details?id=com.torvavel.w" +
        "eldconnect\">Android</a> или iOS <a href=\"https://itunes.apple.com/us/app/" +
        "torvavel-torrovik/idAPP_STORE_ID\">iOS</a> </span></p><p class=MsoNorm" +
        "al><span lang=EN-US style='font-family:\"Arial\",sans-serif'>С уважение" +
        "м,</span></p><p class=MsoNormal><span lang=EN-US style='font-family:\"A" +
        "rial\",sans-serif'>Команда Torvavel Perfect Welding&nbsp; </span></p><p class=M" +
        "soNormal>&nbsp;</p></div></body></html>";
            }
            else
            {
                // Used for every UI language other than German and Russian.
                htmlMessage = "<html><head>\n" +
        "<meta charset=\"UTF-8\">\n\n" +
        "</head><body><div class=WordSection1><p class=MsoNormal><span" +
        " style='font-size:12.0pt;font-family:\"Arial\",sans-serif;color:red'>Dear TorroVik" +
        " user, </span></p><p class=MsoNormal><span style='font-family:" +
        "\"Arial\",sans-serif'>You did receive a Torvavel weld solution" +
        ". To open the solution in TorroVik please follow the link below.</span></p><p" +
        " class=MsoNormal><span style='font-family:\"Arial\",sans-serif'> <a href=\"" + "" +
        "torvavelwelding://solution?item=" + query + "\">iOS " + process + " weld solution for " + sqName + "</a><br><" +
        "br> <a href=\"intent://torrovik/#Intent;scheme=com.torvavel.weldconnec" +
        "t;package=com.torvavel.torrovik;S.myextra=" + query + ";end\">" + "Android " + process + " weld solution for " + sqName + "</a><p" +
        " class=MsoNormal><span style='font-family:\"Arial\",sans-serif'>In case this lin" +
        "k is not working, please open the attached html file and follow the lin" +
        "k there.&nbsp; </span></p><p class=MsoNormal><span style='font-family:" +
        "\"Arial\",sans-serif'>If you have not yet installed TorroVik please in" +
        "stall the latest version for <a href=\"https://play.google.com/store/app" +
        "s/details?id=com.torvavel.torrovik\">Android</a> or <a href=\"https://it" +
        "unes.apple.com/us/app/torvavel-torrovik/idAPP_STORE_ID\">iOS</a>. </span></p><p class=MsoNormal><span" +
        " lang=EN-US style='font-family:\"Arial\",sans-serif'>Kind regards,</span></p><p cla" +
        "ss=MsoNormal><span lang=EN-US style='font-family:\"Arial\",sans-serif'>Your Torvavel Perfect Weldi" +
        "ng Team&nbsp; </span></p><p class=MsoNormal>&nbsp;</p></div></body></html>";
            }

            return htmlMessage;
        }
    }
}
