/*
 * Prepares a LogChallengeEventRequest tagged "UpdateMiscData" with a challenge instance id and a
 * GSData UserInfo object, wrapping the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UpdateMiscData : GSTypedRequest<LogChallengeEventRequest_UpdateMiscData, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateMiscData() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateMiscData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UpdateMiscData SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// AddObject nests the whole GSData under "UserInfo", so any structure the caller builds is
		/// sent as one attribute.
		/// </summary>
		public LogChallengeEventRequest_UpdateMiscData Set_UserInfo( GSData value )
		{
			request.AddObject("UserInfo", value);
			return this;
		}

	}
}
