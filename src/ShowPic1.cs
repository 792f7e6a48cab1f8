/*
 * Runs the same paged carousel as ShowPic, but with 430-unit pages and the timed advance in a
 * coroutine instead of Update. Start launches AutoMove, sizes Grid, spawns dots and builds
 * normalized stops. Update eases the ScrollRect toward the current stop while no drag is active.
 * OnEndDrag snaps to the nearest stop and lights its dot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShowPic1 : MonoBehaviour, IBeginDragHandler,IEndDragHandler{
	public GameObject dot; //索引小圆点
	public Transform parent;
	private int dotCount;
	private RectTransform rect;
	private float targetHorizontal;
	private ScrollRect sRect;
	private 
		
		float smoothing = 4f;
	private List<float> page = new List<float>();
	private List<GameObject> index_dot = new List<GameObject>();
	private bool isDrag;
	private int index;
	
	void Start()
	{

		// AutoMove runs only to its first three-second wait, so the rest of Start fills page and
		// index_dot before the coroutine reads them.
		StartCoroutine ("AutoMove");
		dotCount = transform.Find("Grid").transform.childCount;
		rect = transform.Find("Grid").GetComponent<RectTransform>();
		// For example, 3 pages make the grid 1290 wide and 200 high.
		rect.sizeDelta = new Vector2(430 * dotCount, 200);
		rect.offsetMax = new Vector2(rect.offsetMax.x,-300);
		for (int i = 0;i < dotCount;i++) {  //设置索引小圆点
			GameObject go = Instantiate(dot) as GameObject;
			go.name = "dot" + i;
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			index_dot.Add(go);
		}
		
		
		// With integer division, 4 pages give x = 2*430 - 202 = 658 and 5 pages give 2*430 = 860,
		// both at y 100.
		if (dotCount % 2 == 0)  //如果有索引两部分向两边扩展
			rect.anchoredPosition = new Vector2(dotCount / 2 * 430 - 202, 100);
		else  //如果没有索引，两边同样扩展
			rect.anchoredPosition = new Vector2(dotCount / 2 * 430, 100);
		sRect = transform.GetComponent<ScrollRect>();
		
		// Stops are the same as in ShowPic: 3 pages give 0, 0.5, 1, and one page gives 0 alone.
		page.Add (0f);  //起始点位置
		for (int i = 1; i < dotCount-1; i++) {
			float v = i / (dotCount - 1f);
			page.Add(v);
		}
		if (dotCount > 1)
			page.Add (1f);
		
		index_dot[0].transform.Find("dot").gameObject.SetActive(true);
	}
	
	
	void Update()
	{
		if (!isDrag)
			sRect.horizontalNormalizedPosition = Mathf.Lerp (sRect.horizontalNormalizedPosition, targetHorizontal,
			                                                 Time.deltaTime * smoothing);
	}
	
	public void OnBeginDrag (PointerEventData eventData)
	{
		isDrag = true;
		// Hides the current page's dot; OnEndDrag lights the dot of the page it settles on.
		index_dot[index].transform.Find("dot").gameObject.SetActive(false);

		
	}
	
	public void OnEndDrag (PointerEventData eventData){
		isDrag = false;
		
		float posX = sRect.horizontalNormalizedPosition;  //当前滚动位置
		// Starting from the current page means a tie keeps it. With stops 0, 0.5 and 1, a release
		// at 0.2 returns to page 0.
		float nearestDistance = Mathf.Abs(page[index] - posX);
		for (int i = 0;i < page.Count;i++) {
			float distance = Mathf.Abs (page[i] -posX);
			if(distance < nearestDistance){ //如果滑动大于一页，则取当前这页
				index = i;
				nearestDistance = distance;
			}
		}
		
		index_dot[index].transform.Find("dot").gameObject.SetActive(true);

		targetHorizontal = page[index]; //将位置返回该索引
	}
	
	// 定时自动滚动
	IEnumerator AutoMove()
	{
		while (true) {
			yield return new WaitForSeconds (3);
			// A drag in progress keeps its page; the next tick comes 3 seconds later.
			if (isDrag)
				continue;
			index ++;
			// The index wraps after the last page.
			if (index >= dotCount)
				index = 0;
			

			// Clears every dot before lighting the new page's dot, so only one stays on.
			for(int i = 0;i < dotCount;i++)
			{
				index_dot[i].transform.Find("dot").gameObject.SetActive(false);
			}
			
			index_dot [index].transform.Find("dot").gameObject.SetActive(true);

			targetHorizontal = page [index];
		}
	}

	
}
