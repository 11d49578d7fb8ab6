/*
 * Builds a challenge event request keyed DailyLevelCompleted. Chained setters fill in the
 * challenge instance, the daily level identifier, two numeric gains and a goods object. Each
 * setter writes one named field into the request data inherited from the base class and returns
 * the same instance.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_DailyLevelCompleted : GSTypedRequest<LogChallengeEventRequest_DailyLevelCompleted, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DailyLevelCompleted() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "DailyLevelCompleted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response);
		}


		public LogChallengeEventRequest_DailyLevelCompleted SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelCompleted Set_DailyLevelId( string value )
		{
			request.AddString("DailyLevelId", value);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelCompleted Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}
		
		public LogChallengeEventRequest_DailyLevelCompleted Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
		
		/// <summary>
		/// Unlike the other setters, this one stores a nested GSData object rather than a string or
		/// number.
		/// </summary>
		public LogChallengeEventRequest_DailyLevelCompleted Set_VGoods( GSData value )
		{
			request.AddObject("VGoods", value);
			return this;
		}
	}
}
