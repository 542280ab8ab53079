using System;
using Evritra.Voice.Common;
using Newtonsoft.Json;

namespace Evritra.Voice.Message
{
    public static class MessageAssembler
    {
        /// <summary>
        /// The engine status error code of an authorization that is no longer valid.
        /// </summary>
        public const int ErrorCode_AuthIDFailed = 401;

        /// <summary>
        /// The service type of a service name; idiom and feedback are dialogs, and an unknown
        /// name is NONE.
        /// </summary>
        public static ServiceType ServiceNameToType(string serviceName)
        {
            switch (serviceName?.ToLower())
            {
                case "idiom":
                case "feedback":
                    return ServiceType.DIALOG;
                default:
                    return Enum.TryParse(serviceName, true, out ServiceType type) ? type : ServiceType.NONE;
            }
        }

        /// <summary>
        /// The JSON reply to an operation: the service type, the command, the status (0 for
        /// success), a keyword naming the step and the response text.
        /// </summary>
        public static string ResponseStatus(ServiceType type, string command, int status, string keyword, string response)
        {
            return JsonConvert.SerializeObject(new
            {
                type = type.ToString().ToLower(),
                command,
                status,
                keyword,
                response
            });
        }
    }
}
