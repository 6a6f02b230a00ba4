/*
 * A mail contract pairing a send call with a capability check.
 */
using System;

namespace TorroVik.Utils.DependecyServices
{
    public interface IMail
    {
        void Mail(String subject, String body, String contentForHtmlAttachment);
        Boolean CanSendMail();
    }
}
