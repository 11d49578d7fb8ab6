// Stand-in for the GameSparks SDK's GSTypedRequest: builds a request and sends it to the local server stand-in.
using System;

namespace GameSparks.Core
{
    public abstract class GSTypedRequest<SelfType, ResponseType>
        where SelfType : GSTypedRequest<SelfType, ResponseType>
        where ResponseType : GSTypedResponse
    {
        protected GSRequestData request;

        protected GSTypedRequest(string requestType)
        {
            request = new GSRequestData();
            request.AddString("@class", "." + requestType);
        }

        protected abstract GSTypedResponse BuildResponse(GSObject response);

        // The callback gets every response, with or without errors.
        public void Send(Action<ResponseType> callback)
        {
            Send(callback, callback);
        }

        public void Send(Action<ResponseType> successCallback, Action<ResponseType> errorCallback)
        {
            GameSparksServerStandIn.Send(request, response => {
                var typed = (ResponseType)BuildResponse(response);
                Action<ResponseType> callback = typed.HasErrors ? errorCallback : successCallback;
                if (callback != null) callback(typed);
            });
        }
    }
}
