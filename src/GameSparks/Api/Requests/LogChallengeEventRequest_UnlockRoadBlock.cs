/*
 * Prepares a LogChallengeEventRequest tagged "UnlockRoadBlock". Chained setters add the challenge
 * instance id and three string attributes, DataVersion, RoadBlockID and UnlockReason, and the
 * reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockRoadBlock : GSTypedRequest<LogChallengeEventRequest_UnlockRoadBlock, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base constructor names the request type and this line fixes eventKey, so a new
		/// instance already identifies its event before any setter runs.
		/// </summary>
		public LogChallengeEventRequest_UnlockRoadBlock() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockRoadBlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UnlockRoadBlock SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockRoadBlock Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockRoadBlock Set_RoadBlockID( string value )
		{
			request.AddString("RoadBlockID", value);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockRoadBlock Set_UnlockReason( string value )
		{
			request.AddString("UnlockReason", value);
			return this;
		}

	}
}
