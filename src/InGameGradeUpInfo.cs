/*
 * Rebuilds the medal rows each time the object is enabled, using the medals that
 * GameRuntimeMP.GameRewards.newGrade grants. A negative new grade hides the panel instead. Rows
 * are cloned from a template that Awake hides, and the previous batch is destroyed first so
 * repeated enables do not pile up rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameGradeUpInfo : MonoBehaviour
{
    public GameObject m_MedalItemTemplate;
    public Transform m_MedalItemContainer;

    List<GameObject> m_MedalItems = new List<GameObject>();

    void Awake()
    {
        m_MedalItemTemplate.SetActive(false);
    }

    void OnEnable()
    {
        UpdateMedals();
    }

    void UpdateMedals()
    {
        int gradeID = GameRuntimeMP.GameRewards.newGrade;
        if (gradeID < 0)
        {
            gameObject.SetActive(false);
            return;
        }

        GradeMappingInfo gradeMapping;
        LocalResources.GetGradeInfo(gradeID, out gradeMapping);

        for (int i = 0; i < m_MedalItems.Count; i++)
        {
            Destroy(m_MedalItems[i].gameObject);
        }
        m_MedalItems.Clear();

        // LevelUpMedalId and LevelUpMedalCount are read in parallel by index i.
        for (int i = 0; i < gradeMapping.LevelUpMedalId.Length; i++)
        {
            int medalID = gradeMapping.LevelUpMedalId[i];

            GameObject medalItem = Instantiate(m_MedalItemTemplate);
            MedalInfo medalInfo = LocalResources.MedalTable.Get(medalID);
            medalItem.gameObject.SetActive(true);
            medalItem.transform.SetParent(m_MedalItemContainer, false);
            medalItem.GetComponentInChildren<Image>().sprite = SpriteSource.Inst.FindSprite(medalInfo.Icon);
            int count = gradeMapping.LevelUpMedalCount[i];
            // A count of 1 or less shows only the tip text; a count of 3 puts "3" in front of
            // Tips2.
            if (count > 1)
            {
                medalItem.GetComponentInChildren<Text>().text = count + medalInfo.Tips2;
            }
            else
            {
                medalItem.GetComponentInChildren<Text>().text = medalInfo.Tips2;
            }
            m_MedalItems.Add(medalItem);
        }
    }
}
