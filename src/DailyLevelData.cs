/*
 * Turns a GameSparks log-event response's script data into a daily level record. FromResponse
 * reads the id, description, reward and expiry from the nested "currentDailyLevel" object, then
 * reads secondsLeft and accepted from the outer script data. An error response, missing script
 * data, a missing required field or a thrown exception all give null instead of a partial object.
 */
using System;
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class DailyLevelData
{
	public string dailyLevelId;
    public string dailyLevelDescription;
    public string rewardString;
    public long expireDateTime;
    public long secondsLeft;
    public bool accepted;


	/// <summary>
	/// The id, description, ExpireTimeStampUTC and outer secondsLeft are required. The reward may
	/// be null, and accepted falls back to false.
	/// </summary>
	public static DailyLevelData FromResponse(LogEventResponse response)
	{
		DailyLevelData result = null;
		try
		{
            
			if (response == null ||  response.HasErrors)
            {
                return null;
            }
			GSData data = response.ScriptData;
		
            if (data == null)
            {
                return null;
            }
            result = new DailyLevelData();

            
            GSData levelData = data.GetGSData("currentDailyLevel");
            if (levelData == null)
            {
                return null;
            }
            result.dailyLevelId = levelData.GetString("DailyLevelId");
            if (result.dailyLevelId == null)
            {
                return null;
            }

            result.dailyLevelDescription = levelData.GetString("DailyLevelDescription");
            if (result.dailyLevelDescription == null)
            {
                return null;
            }

            // This value is not checked, so a returned object can have a null rewardString.
            result.rewardString = levelData.GetString("DailyLevelReward");

            long? expireTime = levelData.GetLong("ExpireTimeStampUTC");
            if (!expireTime.HasValue)
            {
                return null;
            }

            result.expireDateTime = expireTime.Value;

            // This is read from the outer script data, not from currentDailyLevel like the fields
            // above it.
            long? secondsLeft = data.GetLong("secondsLeft");
            if (!secondsLeft.HasValue)
            {
                return null;
            }

            result.secondsLeft = secondsLeft.Value;

            bool? accepted = data.GetBoolean("accepted");
            if (accepted.HasValue)
            {
                result.accepted = accepted.Value;
            }
            else
            {
                result.accepted = false;
            }

		}
		catch (Exception)
		{
			// Exceptions from the GSData accessors are swallowed and reported the same way as
			// missing data.
			result = null;
		}

		return result;
	}


}
