/*
 * Prepares a LogChallengeEventRequest tagged "UnlockBooster" carrying a challenge instance id, a
 * string DataVersion, a string BName and a numeric BAmount, all set through chained setters. The
 * reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockBooster : GSTypedRequest<LogChallengeEventRequest_UnlockBooster, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UnlockBooster() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockBooster");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UnlockBooster SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		public LogChallengeEventRequest_UnlockBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}

		
		/// <summary>
		/// BAmount goes through AddNumber while BName uses AddString, so the two reach the request
		/// as different value types. No range is enforced on the amount.
		/// </summary>
		public LogChallengeEventRequest_UnlockBooster Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}

	}
}
