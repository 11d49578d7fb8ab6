/*
 * Prepares a LogEventRequest tagged "UpdateMiscData" whose single attribute, a GSData UserInfo
 * object, is nested via AddObject. The reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UpdateMiscData : GSTypedRequest<LogEventRequest_UpdateMiscData, LogEventResponse>
	{
		public LogEventRequest_UpdateMiscData() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UpdateMiscData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UpdateMiscData Set_UserInfo( GSData value )
		{
			request.AddObject("UserInfo", value);
			return this;
		}

	}
}
