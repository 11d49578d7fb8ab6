/*
 * Prepares a LogChallengeEventRequest tagged "TmpModuleTest" whose only settable attribute is the
 * challenge instance id. No event-specific fields are added, and the reply is wrapped as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_TmpModuleTest : GSTypedRequest<LogChallengeEventRequest_TmpModuleTest, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TmpModuleTest() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TmpModuleTest");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_TmpModuleTest SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
