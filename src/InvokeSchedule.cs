using UnityEngine;

/// <summary>
/// 일정한 규칙으로 메소드 호출을 위한 값을 저장하는 구조체 <br /> - BehaviorDesigner 행동노드의 Invoke의 InvokeSchedule을 대체
/// </summary>
public struct InvokeSchedule
{
	/// <summary>
	/// 호출하는 메소드 이름
	/// </summary>
	public string methodName;
	/// <summary>
	/// 지연 시간
	/// </summary>
	/// <remarks>
	/// 행동패턴에 포함된 행동들 중에서 인터럽트 액션이 발동되면 메시지 큐에 쌓여있는 Invoke가 씹히는 문제를 해결하기 위해 시간을 측정한다
	/// </remarks>
	public float invokeTime;
	/// <summary>
	/// 반복 시간 0이상이면 반복하는 것으로 본다
	/// </summary>
	public float invokeRepeatTime;

	/// <summary>
	/// 새로운 InvokeSchedule 구조체를 구한다
	/// </summary>
	/// <param name="methodName">호출하는 메소드 이름</param>
	/// <param name="invokeTime">지연 시간</param>
	/// <param name="invokeRepeatTime">반복 시간 0보다 크면 반복한다고 본다</param>
	public InvokeSchedule(string methodName, float invokeTime, float invokeRepeatTime = 0)
	{
		// A repeat time above zero marks the schedule as repeating.
		this.methodName = methodName;	// 호출하는 메소드 이름
		this.invokeTime = invokeTime;	// 지연 시간
		this.invokeRepeatTime = invokeRepeatTime;	// 반복 시간(0보다 크면 반복한다고 본다)
	}
}
