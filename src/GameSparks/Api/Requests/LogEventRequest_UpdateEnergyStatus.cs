/*
 * Prepares a LogEventRequest tagged "UpdateEnergyStatus" whose one attribute, EnergyStatus, is
 * added as a number through a chained setter. The reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UpdateEnergyStatus : GSTypedRequest<LogEventRequest_UpdateEnergyStatus, LogEventResponse>
	{
		public LogEventRequest_UpdateEnergyStatus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UpdateEnergyStatus");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
		
		
		
		public LogEventRequest_UpdateEnergyStatus Set_EnergyStatus( long value )
		{
			request.AddNumber("EnergyStatus", value);
			return this;
		}

	}
}
