// Stand-in for the Photon client library's message types: OperationRequest, OperationResponse and EventData.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;

        public object this[byte parameterCode]
        {
            get
            {
                object value;
                if (Parameters == null)
                {
                    return null;
                }
                Parameters.TryGetValue(parameterCode, out value);
                return value;
            }
            set
            {
                if (Parameters == null)
                {
                    Parameters = new Dictionary<byte, object>();
                }
                Parameters[parameterCode] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get
            {
                object value;
                if (Parameters == null)
                {
                    return null;
                }
                Parameters.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if (Parameters == null)
                {
                    Parameters = new Dictionary<byte, object>();
                }
                Parameters[key] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Event {0}.", Code);
        }
    }
}
