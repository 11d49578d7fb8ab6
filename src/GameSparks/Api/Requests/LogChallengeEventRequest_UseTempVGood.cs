/*
 * Prepares a LogChallengeEventRequest tagged "UseTempVGood" carrying a challenge instance id plus
 * string DataVersion and TName attributes, with the reply wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UseTempVGood : GSTypedRequest<LogChallengeEventRequest_UseTempVGood, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UseTempVGood() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UseTempVGood");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}
		
		
		public LogChallengeEventRequest_UseTempVGood SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		
		public LogChallengeEventRequest_UseTempVGood Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}

		
		/// <summary>
		/// TName is stored with AddString under "TName". The method returns this so it can follow
		/// SetChallengeInstanceId or Set_DataVersion in one chain.
		/// </summary>
		public LogChallengeEventRequest_UseTempVGood Set_TName( string value )
		{
			request.AddString("TName", value);
			return this;
		}

	}
}
