using UnityEngine;
using System.Collections.Generic;

public class UICarTopicInfo : MonoBehaviour {
    public UISprite iconSprite;
    public UILabel tier;

    // car name as title
    public UILabel carName;

    public Dialog dialog;

    void Awake()
    {
        dialog.OnSetDataEvent += OnSetData;        
    }

    void OnSetData(Dictionary<string, object> data)
    {
        if (dialog.data != null)
        {
			int index ;

			if(dialog.ID=="upgrade_delivery_complete" 
			   && dialog.data.ContainsKey("componentCategory")
			   && dialog.data.ContainsKey("componentIndex")){
				
				index=int.Parse( dialog.data["componentIndex"].ToString());
				index++;
				dialog.text.text = string.Format("{0} LVL {1} UPGRADE HAS BEEN INSTALLED BY MECHANIC", dialog.data["componentCategory"].ToString().ToUpper(), index.ToString() );
			}

            carName.text = dialog.data["carName"].ToString();
			Car curCar = CarDealerManager.Singleton.getCarByName( dialog.data["carName"].ToString());

			if(curCar!=null){
	            tier.text = curCar.tier.ToString();

				ResearchTopic res_topic = curCar.pattern.researchTopic;
                iconSprite.spriteName = res_topic.parentResearchTopicNode.icon_name;
                iconSprite.transform.localScale = res_topic.parentResearchTopicNode.icon_size;

	            if (dialog.ID == "car_delivery_complete")
	            {
	                dialog.text.text = string.Format("{0} {1} DELIVERY COMPLETED", dialog.data["carName"].ToString(), curCar.tier.ToString()); 
	            }
			}else{
				Debug.LogError("CAR IS NULL "+dialog.data["carName"].ToString());
				tier.text = string.Empty;
			}
        }
    }
}
