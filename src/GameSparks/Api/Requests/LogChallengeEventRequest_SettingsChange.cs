/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to "SettingsChange". The caller
 * attaches a challenge instance id and a language code through chained setters, and the reply is
 * turned into a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SettingsChange : GSTypedRequest<LogChallengeEventRequest_SettingsChange, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SettingsChange() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SettingsChange");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		
		public LogChallengeEventRequest_SettingsChange SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		/// <summary>
		/// Returns this so setters can chain. The key literal, not the method name, decides which
		/// attribute is sent.
		/// </summary>
		public LogChallengeEventRequest_SettingsChange Set_LanguageCode( string value )
		{
			request.AddString("LanguageCode", value);
			return this;
		}

	}
}
