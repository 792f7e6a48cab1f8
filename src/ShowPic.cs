/*
 * Runs a paged horizontal carousel with one indicator dot per page and an automatic advance every
 * three seconds. Start sizes the Grid child at 720 units per page, spawns the dots and builds
 * normalized page stops. Update eases the ScrollRect toward the current stop while no drag is
 * active. OnEndDrag snaps to the nearest stop, and UpdateAutoMove, called every frame, advances
 * and wraps the index. OnEnable resets the timer, so a carousel that is shown again waits before
 * moving.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShowPic : MonoBehaviour, IBeginDragHandler,IEndDragHandler{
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
	/// <summary>
	/// Current page; it indexes page and index_dot, and its stop is what targetHorizontal eases
	/// toward.
	/// </summary>
	private int index;

	private float last_time;

	void OnEnable()
	{
		last_time = Time.time;
	}

	void Start()
	{
		dotCount = transform.Find("Grid").transform.childCount;
		rect = transform.Find("Grid").GetComponent<RectTransform>();
		// For example, 4 pages make the grid 2880 units wide.
		rect.sizeDelta = new Vector2(720 * dotCount, 0); //设置滑动范围
		rect.offsetMax = new Vector2(rect.offsetMax.x,-100);
		for (int i = 0;i < dotCount;i++) {  //设置索引小圆点
			GameObject go = Instantiate(dot) as GameObject;
			go.name = "dot" + i;
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			index_dot.Add(go);
		}


		// With integer division, 4 pages give x = 2*405 - 202 = 608, and 3 pages give x = 1*720 =
		// 720 at y -30.
		if (dotCount % 2 == 0)  //如果有索引两部分向两边扩展
			rect.anchoredPosition = new Vector2(dotCount / 2 * 405 - 202, 0);
		else  //如果没有索引，两边同样扩展
			rect.anchoredPosition = new Vector2(dotCount / 2 * 720, -30);
		sRect = transform.GetComponent<ScrollRect>();

		// Evenly spaced normalized stops, e.g. 3 pages give 0, 0.5, 1, and one page gives 0 alone.
		// Grid needs at least one child for dot 0.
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
		// A Lerp factor of deltaTime * 4 closes part of the remaining gap each frame, so the view
		// eases in rather than jumping.
		if (!isDrag)
			sRect.horizontalNormalizedPosition = Mathf.Lerp (sRect.horizontalNormalizedPosition, targetHorizontal,
		                                                Time.deltaTime * smoothing);
		UpdateAutoMove();
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		isDrag = true;
		// Only the current dot is hidden; OnEndDrag lights the dot of the page it lands on.
		index_dot[index].transform.Find("dot").gameObject.SetActive(false);
	}
	
	public void OnEndDrag (PointerEventData eventData){
		isDrag = false;
		
		float posX = sRect.horizontalNormalizedPosition;  //当前滚动位置
		// The search starts from the current page, so a tie keeps it and only a strictly nearer
		// stop changes index. With stops 0, 0.5 and 1, a release at 0.7 picks 0.5.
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
	void UpdateAutoMove()
	{
		// The index wraps after the last page. A drag holds the timer, so the step waits a full 3
		// seconds after it.
		if (isDrag)
			last_time = Time.time;
		else if (Time.time - last_time > 3) {
			last_time = Time.time;
			index ++;
			if(index >= dotCount)
				index = 0;
			
			// All dots are cleared before the new one is lit, so only one stays on.
			for(int i = 0;i < dotCount;i++)
			{
				index_dot[i].transform.Find("dot").gameObject.SetActive(false);
			}
			index_dot[index].transform.Find("dot").gameObject.SetActive(true);
			targetHorizontal = page[index];
		}
	}

	/// <summary>
	/// Advances and wraps index every 3 seconds, relights its dot and retargets the scroll; unlike
	/// UpdateAutoMove, it keeps stepping during a drag.
	/// </summary>
	IEnumerator AutoMove()
	{
		while (true) {
						yield return new WaitForSeconds (3);
						index ++;
						if (index >= dotCount)
								index = 0;
	
				for(int i = 0;i < dotCount;i++)
				{
					index_dot[i].transform.Find("dot").gameObject.SetActive(false);
				}

						index_dot [index].transform.Find("dot").gameObject.SetActive(true);
	
						targetHorizontal = page [index];
		}
	}


}
