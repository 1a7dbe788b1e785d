/*
 * Each time it is enabled, shows the unlock panel if the player is at m_InitialGrade, otherwise
 * the grade-up panel, and draws the current grade.
 */
using UnityEngine;

public class GradeUpUI : MonoBehaviour
{
    public GameObject m_UnLocked;
    public GameObject m_GradeUp;
    public GradeItem m_GradeItem;

    public int m_InitialGrade = 1;

	public void OnEnable ()
	{
        var grade = LocalPlayerDatabase.PlayerInfo.publicInfo.grade;
        
        //处于初始段位时显示解锁界面
        var unlocked = grade == m_InitialGrade;
        m_UnLocked.SetActive(unlocked);
        m_GradeUp.SetActive(!unlocked);
        m_GradeItem.SetGrade(grade);
	}
}
