/*
 * Prepares a LogEventRequest tagged "SpecialOfferStarted" with a string Name and a numeric EndTS.
 * Unlike the challenge variant it carries no challenge instance id, and replies become
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SpecialOfferStarted : GSTypedRequest<LogEventRequest_SpecialOfferStarted, LogEventResponse>
	{
		public LogEventRequest_SpecialOfferStarted() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferStarted");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_SpecialOfferStarted Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}

		
		/// <summary>
		/// EndTS is sent as a number; no unit is fixed here.
		/// </summary>
		public LogEventRequest_SpecialOfferStarted Set_EndTS( long value )
		{
			request.AddNumber("EndTS", value);
			return this;
		}

	}
}
