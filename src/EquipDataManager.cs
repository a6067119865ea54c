/*
 * Holds equipment and property configuration parsed from JSON, plus the player's equipped and
 * owned items, which persist through PlayerPrefsX. LoadEquipConf must run before any lookup. It
 * loads the property table and equipment list, merges saved selections and ownership over the
 * new-player defaults, and then buckets equipment ids by type. Ids, equipment types and property
 * types are 1-based and have one subtracted to index lists, so each list's order must match its
 * ids.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level of a property and the effect value it gives.
/// </summary>
public class PropLevData {
  public int level;
  public float effectData;
}
public class PropTypeData {
  public int type;
  public string name;
  public string desc;
  public List<PropLevData> levelDataList;
}

/// <summary>
/// Links one equipment item to the level it has in one property type.
/// </summary>
public class EquipsPropLevData {
  public int propType;
  public int level;
}

public class EquipData {
  public int id;
  public EquipType type;
  public string name;
  public int price;
  public string fileName;
  public string desc = string.Empty;
  public float shopScale = 1f;
  public string umengID = string.Empty;
  public Vector3 arrowOffset = new Vector3(0f, 0f, 0f);
  public Vector3 armOffset = new Vector3(0f, 0f, 0f);
  public List<EquipsPropLevData> levelDataList;
}

public class EquipConfData {
  public List<int> newPlayerEquipId;
  public List<EquipData> equipDataList;
}

public class EquipDataManager {

  public const int playerCount = 1;
  public const int equipTypeCount = 2;

  static EquipConfData equipConfData;
  static List<PropTypeData> propTypeDataList;
  /// <summary>
  /// Row (int)EquipType - 1 lists the ids of that type in config order.
  /// </summary>
  public static List<List<int>> equipGrpByType;
  static List<int> ownedEquips;

  public static void LoadEquipConf() {
    propTypeDataList = JsonUtil.parsePropTypeDatas();
    equipConfData = JsonUtil.parseEquipDatas();
    ReadLocalPlayerEquips();
    GroupEquipByType();
    UnityEngine.Debug.Log("LoadEquipConf equip conf ok");
  }

  /// <summary>
  /// Indexed [player][(int)EquipType - 1], holding the equipped id for each slot.
  /// </summary>
  public static int[][] curEquipsIds = new int[playerCount][];
  public static int curPlayerIndex = 0;

  static void ReadLocalPlayerEquips() {
    ownedEquips = new List<int>();

    for (int i = 0; i < playerCount; i++) {
      curEquipsIds[i] = new int[equipTypeCount];
      for (int j = 0; j < equipTypeCount; j++) {
        // Defaults come from the first equipTypeCount entries of newPlayerEquipId, one per type in
        // type order, and are also counted as owned.
        curEquipsIds[i][j] = equipConfData.newPlayerEquipId[j];
        if(ownedEquips.IndexOf(equipConfData.newPlayerEquipId[j]) < 0)
          ownedEquips.Add(equipConfData.newPlayerEquipId[j]);
      }
    }

    // Key "PlayerEquipIds"+i is loaded into row i-1, which matches SetCurEquipId's key of
    // curPlayerIndex+1. With the current constants only PlayerEquipIds1 is read. An empty saved
    // array stores the defaults instead.
    for(int i=1; i<equipTypeCount; i++) {
      string keyName = "PlayerEquipIds" + i;
      int[] iArray = PlayerPrefsX.GetIntArray(keyName);
      if(iArray.Length > 0) {
        for(int j=0; j<iArray.Length; j++) {
          curEquipsIds[i - 1][j] = iArray[j];
        }
      } else {
        PlayerPrefsX.SetIntArray(keyName, curEquipsIds[i - 1]);
      }
    }

    string tmpKeyName = "OwnedEquipIds";
    List<int> tmpList = PlayerPrefsX.GetIntList(tmpKeyName);
    // Saved owned ids are added to the defaults without duplicates. If nothing is saved, the
    // defaults are written.
    if(tmpList.Count > 0) {
      for(int i=0; i<tmpList.Count; i++) {
        if(ownedEquips.IndexOf(tmpList[i]) < 0)
          ownedEquips.Add(tmpList[i]);
      }
    } else {
      PlayerPrefsX.SetIntList(tmpKeyName, ownedEquips);
    }
  }

  static void GroupEquipByType() {
    equipGrpByType = new List<List<int>>();

    for (int i = 0; i < equipTypeCount; i++) {
      List<int> oneTypeEquip = new List<int>();
      equipGrpByType.Add(oneTypeEquip);
    }

    List<EquipData> list = equipConfData.equipDataList;
    for (int i = 0; i < list.Count; i++) {
      // Type values start at 1, so type 1 goes into row 0.
      equipGrpByType[(int)(list[i].type) - 1].Add(list[i].id);
    }
  }

  public static List<int> GetEquipsByGrpType(EquipType type) {
    return equipGrpByType[(int)type - 1];
  }


  public static EquipData GetEquipData(int id) {
    return equipConfData.equipDataList[id - 1];
  }

  public static string GetPropName(int type) {
    return propTypeDataList[type - 1].name;
  }

  public static PropTypeData GetPropTypeData(int type) {
    return propTypeDataList[type - 1];
  }

  public static bool IsOwnedEquip(int id) {
    if (ownedEquips.IndexOf(id) >= 0)
      return true;
    return false;
  }

  /// <summary>
  /// Persists only when the id is new, so repeated calls do not rewrite the saved list.
  /// </summary>
  public static void ObtainEquip(int equipId) {
    if(ownedEquips.IndexOf(equipId) < 0) {
      ownedEquips.Add(equipId);
      PlayerPrefsX.SetIntList("OwnedEquipIds", ownedEquips);
    }
  }

  public static int GetCurEquipId(EquipType equipType) {
    return curEquipsIds[curPlayerIndex][(int)equipType - 1];
  }

  /// <summary>
  /// Updates memory and saves the whole row for the current player under the same key that
  /// ReadLocalPlayerEquips reads.
  /// </summary>
  public static void SetCurEquipId(EquipType equipType, int equipId) {
    curEquipsIds[curPlayerIndex][(int)equipType - 1] = equipId;
    int playerIndex = curPlayerIndex + 1;
    string tmpKeyName = "PlayerEquipIds" + playerIndex;
    PlayerPrefsX.SetIntArray(tmpKeyName, curEquipsIds[curPlayerIndex]);
  }

  public static EquipData GetCurEquipData(EquipType equipType) {
    int id = curEquipsIds[curPlayerIndex][(int)equipType - 1];
    return equipConfData.equipDataList[id - 1];
  }

  /// <summary>
  /// Searches the equipment's property list for the first matching property type. A missing entry,
  /// or level 0, returns 0. Otherwise the level indexes that property's level table 1-based, so
  /// level 2 returns levelDataList[1].effectData.
  /// </summary>
  public static float GetEquipPropData(EquipData equipData, PropType propType) {
    int level = 0;
    for (int i = 0; i < equipData.levelDataList.Count; i++) {
      if ((int)propType == equipData.levelDataList[i].propType) {
        level = equipData.levelDataList[i].level;
        break;
      }
    }

    if (level == 0)
      return 0;
    return propTypeDataList[(int)propType - 1].levelDataList[level - 1].effectData;
  } 



}
