/*
 * Prepares a LogEventRequest tagged "TmpModuleTest" with no attributes beyond the eventKey set in
 * the constructor. Replies are wrapped as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_TmpModuleTest : GSTypedRequest<LogEventRequest_TmpModuleTest, LogEventResponse>
	{
		public LogEventRequest_TmpModuleTest() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TmpModuleTest");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
	}
}
