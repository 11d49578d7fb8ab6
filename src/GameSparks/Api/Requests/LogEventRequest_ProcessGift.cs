/*
 * Builds a LogEventRequest keyed ProcessGift, the non-challenge counterpart of
 * LogChallengeEventRequest_ProcessGift with the same six attribute setters. The gains and the gift
 * code parameter go in as numbers, the prefix as a string, and Goods and OtherActions as nested
 * GSData objects. Every setter returns this, and BuildResponse wraps replies as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ProcessGift : GSTypedRequest<LogEventRequest_ProcessGift, LogEventResponse>
	{
		public LogEventRequest_ProcessGift() : base("LogEventRequest"){
			request.AddString("eventKey", "ProcessGift");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		public LogEventRequest_ProcessGift Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}
		
		public LogEventRequest_ProcessGift Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
		
		public LogEventRequest_ProcessGift Set_Goods( GSData value )
		{
			request.AddObject("Goods", value);
			return this;
		}
		
		public LogEventRequest_ProcessGift Set_OtherActions( GSData value )
		{
			request.AddObject("OtherActions", value);
			return this;
		}
		
		public LogEventRequest_ProcessGift Set_GiftCodePrefix( string value )
		{
			request.AddString("GiftCodePrefix", value);
			return this;
		}
		
		public LogEventRequest_ProcessGift Set_GiftCodeParameter( long value )
		{
			request.AddNumber("GiftCodeParameter", value);
			return this;
		}
	}
}
