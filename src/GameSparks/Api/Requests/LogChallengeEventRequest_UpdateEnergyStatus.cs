/*
 * Prepares a LogChallengeEventRequest tagged "UpdateEnergyStatus" with a challenge instance id and
 * a numeric EnergyStatus, then wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UpdateEnergyStatus : GSTypedRequest<LogChallengeEventRequest_UpdateEnergyStatus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateEnergyStatus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateEnergyStatus");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UpdateEnergyStatus SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// EnergyStatus is added as a number. The long is passed as given, with no range check, so
		/// zero and negative values are sent too.
		/// </summary>
		public LogChallengeEventRequest_UpdateEnergyStatus Set_EnergyStatus( long value )
		{
			request.AddNumber("EnergyStatus", value);
			return this;
		}

	}
}
