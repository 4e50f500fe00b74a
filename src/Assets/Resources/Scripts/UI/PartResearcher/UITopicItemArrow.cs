/*
 * Draws a line with an arrowhead between two research topic cells and colours it by whether the
 * target topic is unlocked. setState with two nodes stores the source and target pair. Afterwards,
 * events re-run the colour check: a refresh-all event always does, while notice and completion
 * events do so only when their topic is the source node's. setPosition places, stretches and
 * rotates the sprites from cell positions.
 */
using UnityEngine;

public class UITopicItemArrow : MonoBehaviour {
	
	public UISprite line;
	public UISprite arrow;
	
	
	private ResearchTopicNode _targetResearchTopicNode;
	private ResearchTopicNode _researchTopicNode;
	
	public Color	lockedColor  = Color.red;
	public Color	unlockedColor = Color.green;
	
	void OnEnable () {
		// Listeners are added on enable and removed on disable, so hidden arrows ignore events and
		// are not held by Events.instance.
		Events.instance.AddListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.AddListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
		Events.instance.AddListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
	}
	
	void OnDisable(){
		Events.instance.RemoveListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.RemoveListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
		Events.instance.RemoveListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
	}
	
	void OnRefreshAllUITopicItems(RefreshAllUITopicItemsEvent e){
		setState();		
	}
	
	void OnNoticeUITopicItem(NoticeUITopicItemEvent e){
		// Matches on the source node's topic, not the target's, even though the colour depends on
		// the target.
		if(_researchTopicNode != null && e.selectedTopicNode.researchTopic == _researchTopicNode.researchTopic){		
			setState();
		}
	}
	
	void OnResearchTopicCompleted(ResearchTopicCompletedEvent e){
		if(_researchTopicNode != null)	{
			if(e.topic == _researchTopicNode.researchTopic){
				setState();	
			}
		}
	}
	
	
	public void setPosition(Vector3 start, Vector3 end, float cellWidth, float cellHeight){
		
		 // Offset start and end so the arrow lines up with the cells.
		Vector3 offsetStart = start;
		// Moves the start to the right edge of the source cell and both points down half a cell.
		// For example, start (0,0), end (200,0) and 100 by 50 cells give (100,-25) to (200,-25).
		offsetStart.x += cellWidth;
		offsetStart.y -= cellHeight / 2;
		
		Vector3 offsetEnd = end;
		offsetEnd.y -= cellHeight / 2;

		transform.localPosition = offsetStart;
		
		 // Stretch the line to be long enough to connect the cells, but not overlap them.
		float distance = Vector3.Distance(offsetStart, offsetEnd) - 10;
		
		Vector3 lineScale = line.transform.localScale;
		
		// The line sprite extends along its local y axis; x is fixed at 4 as the line thickness.
		lineScale.y = distance;
		lineScale.x = 4;
		
		line.transform.localScale = lineScale;	
		
		Vector3 arrowPos = arrow.transform.localPosition;
		
		arrowPos.y = distance;
		
		arrow.transform.localPosition = arrowPos;
		
		float calculatedAngle = calcAngle(offsetStart, offsetEnd);
		
		Vector3 objAngle = transform.localEulerAngles;
		
		objAngle.z = calculatedAngle;
		transform.localEulerAngles = objAngle;
		
	}
	
	
	public void setState(){


		// Does nothing until the two-node overload has stored a target.
		if(_targetResearchTopicNode == null){
			return;
		}
		if(_targetResearchTopicNode.checkIsUnlocked()){
			line.color = unlockedColor;
			arrow.color = unlockedColor;
		}
		else{
			line.color = lockedColor;
			arrow.color = lockedColor;
		}
	}
	
	public void setState(ResearchTopicNode researchTopicNode, ResearchTopicNode targetResearchTopicNode){
		
		// The nodes are stored before the null check, so a null pair still replaces the earlier
		// pair while leaving the colours unchanged.
		_researchTopicNode = researchTopicNode;
		
		_targetResearchTopicNode = targetResearchTopicNode;
		
		if(targetResearchTopicNode == null || _researchTopicNode == null){
			Debug.LogError("RESEARCH TOPICS FOR AN ARROW ARE NULL");
			return;
		}
		
		if(targetResearchTopicNode.researchTopic.topicType == 0){
		}
		if(targetResearchTopicNode.checkIsUnlocked()){
			line.color = unlockedColor;
			arrow.color = unlockedColor;
		}
		else{
			line.color = lockedColor;
			arrow.color = lockedColor;
		}
	}
	
	/// <summary>
	/// Atan2 is given (x, y), so the angle is measured from the +y axis and negated for the z
	/// rotation. Up gives 0, right gives -90 and left gives 90 degrees, which turns the y-aligned
	/// line toward the target.
	/// </summary>
	float calcAngle(Vector3 _from , Vector3 _to){
		
		Vector3 posDif = _to - _from;
		
		float atan = Mathf.Atan2(posDif.x, posDif.y);
		
		float degrees = 180.0f / Mathf.PI; 
		
		return -(degrees * atan);
		
	}
}
