/*
 * Formats a number of seconds as colon-separated fields (days, hours, minutes, seconds, and
 * optionally hundredths) for display.
 */
using UnityEngine;

/// <summary>  
/// Extension Class for the System.Float variable type.  
/// </summary>  
public static class FloatExtensions
{	
	public static string GetMinutes(this float time,bool includeAllDigits = false, float maxValue = -1 
		, bool useHours = true, bool alwaysShowMinutes = false , bool alwaysShowHours = false, bool ShowRemainder = false)
	{
		string retVal = string.Empty;
		bool isNeg = false;
		// A negative time is formatted by its absolute value and gets a leading minus at the end;
		// maxValue, unless it is -1, caps that absolute value.
		if (time < 0)
		{
			isNeg = true;
            time *= -1;
		}
		if (maxValue != -1)
		{
			if (time > maxValue)
			{
				time = maxValue;
			}
		}
		
		int days 			= Mathf.FloorToInt(time/86400);
		// With useHours false, days and hours are zeroed so their seconds roll into minutes: 3725
		// gives 62 minutes and 5 seconds.
		if (useHours == false)
		{
			days = 0;
		}
		
		
		time -= days*86400;
		
		int hours 			= Mathf.FloorToInt(time/3600);
		if (useHours == false)
		{
			hours = 0;
		}		
		
		
		time -= hours*3600;
		
		int minutes 		= Mathf.FloorToInt(time/60);
		time -= minutes*60;
		
		int seconds 		= Mathf.FloorToInt(time);
		time -= seconds;
		
		// Holds hundredths of a second: a leftover of 0.5 gives 50.
		int miliseconds 	= Mathf.FloorToInt(time*100);
		
		
		
		// Fixed form with four two-digit fields: 3725 gives 00:01:02:05. ShowRemainder is ignored
		// in this branch.
		if (includeAllDigits)
		{
			if (days == 0)
			{
				retVal += "00:";
			}
			else
			{
				if (days < 10)
				{
					retVal += "0";
				}
				retVal += days.ToString()+":";
			}
			
			
			if (hours == 0)
			{
				retVal += "00:";
			}
			else
			{
				if (hours < 10)
				{
					retVal += "0";
				}
				retVal += hours.ToString()+":";				
			}
			
			if (minutes == 0)
			{
				retVal += "00:";
			}
			else
			{
				if (minutes < 10)
				{
					retVal += "0";
				}
				retVal += minutes.ToString()+":";
			}
			
			if (seconds == 0)
			{
				retVal += "00";	
			}
			else
			{
				if (seconds < 10)
				{
					retVal += "0";
				}
				retVal += seconds.ToString();			
			}
			
			
			
			
			
			
		}
		else
		{
			// Compact form: leading zero fields are dropped, and a field is only zero-padded when
			// a higher field is shown or forced. For example, 3725 gives 1:02:05 and 5 gives 05;
			// seconds always take two digits.
			if (days != 0)
			{
				retVal += days.ToString()+":";
			}			
			
			
			if (hours != 0)
			{
				
				if ((days != 0) || (alwaysShowHours))
				{
					if (hours < 10)
					{
						retVal += "0";
					}						
				}
				retVal += hours.ToString()+":";				
			}
			else
			{
				if ((days != 0) || (alwaysShowHours))
				{
				
					retVal += "00:";						
				}
			}
			
			if ((minutes != 0) || ((hours == 0) && (alwaysShowMinutes)))
			{
				if ((hours != 0) || (alwaysShowHours))
				{
					if (minutes < 10)
					{
						retVal += "0";
					}
				}
				retVal += minutes.ToString()+":";
			}
			else
			{
				if ((hours != 0) || (alwaysShowHours))
				{
					
					retVal += "00:";						
				}
			}
			
			
			
			if (seconds != 0)
			{
				if (seconds < 10)
				{
					retVal += "0";
				}
				retVal += seconds.ToString();	
			}
			else
			{
				retVal += "00";
			}
			
			if (ShowRemainder)
			{
				retVal += ":";
				if (miliseconds < 10)
				{
					retVal += "0";
				}
				retVal += miliseconds.ToString();	
				
			}
		}
		
		if (isNeg) retVal = "-" + retVal;
		
		return retVal;
	}

}
