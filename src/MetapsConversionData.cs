/*
 * Forwards game milestones (player creation, login, tutorial progress, story unlocks, purchases
 * and spending) to MetapsAnalyticsScript as tracked events. Each method makes one independent call
 * and no state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using UnityEngine;

public class MetapsConversionData:MonoBehaviour
{
	public MetapsConversionData()
	{
	}

	public void CreatePlayerConversionData()
	{
		MetapsAnalyticsScript.TrackEvent("createplayer","finish");
	}
	public void LoginConversionData()
	{
		MetapsAnalyticsScript.TrackEvent("login","start");
	}

	public void TutorialConversionData(int client_tutorial_step)
	{
		MetapsAnalyticsScript.TrackEvent("tutorial","step",client_tutorial_step);
	}
	public void StartTutorialConversionData()
	{
		MetapsAnalyticsScript.TrackEvent("tutorial","start");
	}

	public void FinishTutorialConversionData()
	{
		MetapsAnalyticsScript.TrackEvent("tutorial","finish");
	}

	public void OpenStoryConversionData(int regionCode)
	{
		// Splits the code into its tens and ones digits. For example, 23 gives preCode 2 and
		// postCode 3, which are sent as "openstory2" and "region3".
		int preCode = regionCode/10;
		int postCode = regionCode-preCode*10;
		Debug.logger.LogWarning("OpenStoryConversionData"," precode:"+preCode+" postcode:"+postCode);
		MetapsAnalyticsScript.TrackEvent("openstory"+preCode,"region"+postCode,1);
	}

	public void PowerConversionData(List<PowerItemVO> vos,string productID)
	{
		// Finds the item by its Android product ID. If no item matches, nothing is tracked;
		// otherwise its price is reported in JPY.
		PowerItemVO item = vos.FirstOrDefault(x => x.android_product_id == productID);
		if(item == null)
			return;
		MetapsAnalyticsScript.TrackPurchase(productID,item.price,"JPY");
	}

	public void UseGoldTicket(int i)
	{
		MetapsAnalyticsScript.TrackSpend("useticket","gold",i);
	}

	public void UsePower(string name, int usePoint)
	{
		MetapsAnalyticsScript.TrackSpend("usepower",name,usePoint);
	}
}
