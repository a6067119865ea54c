/*
 * Loads tutorial course definitions and records which are finished as bits in an int array saved
 * under "mapsetCourse". Bit positions are zero-based, while GetCourseData takes 1-based ids, so
 * callers pass id-1 for the bitmap.
 */
using System.Collections.Generic;

public class CourseStep {
  public int step;
  public string desc;
}

public class GameCourseData {
  public int id;
  public List<CourseStep> steps;
}

public class GameCourseDataManager {

  static List<GameCourseData> gameCourseDataList;
  static int[] mapsetCourse;
  public static int courseCount = 3;
  public static void InitGameCourseData() {
    gameCourseDataList = JsonUtil.parseCourseDatas();

    LoadLoacalMapsetCourse();
  }

  public static void LoadLoacalMapsetCourse() {
    int bits = 32;
    // Allocates one int beyond count/32, so 3 courses get 1 int and 32 courses get 2.
    int indexLen = gameCourseDataList.Count / bits + 1;
    mapsetCourse = new int[indexLen];
    for (int i = 0; i < indexLen; i++) {
      mapsetCourse[i] = 0;
    }

    int[] localMapCourse = PlayerPrefsX.GetIntArray("mapsetCourse");
    // Saved bits are ORed into the zeroed array, and the merged result is written back.
    for (int i = 0; i < localMapCourse.Length; i++) {
      mapsetCourse[i] = mapsetCourse[i] | localMapCourse[i];
    }
    PlayerPrefsX.SetIntArray("mapsetCourse", mapsetCourse);
  }

  public static void SaveLoacalMapsetCourse() {
    PlayerPrefsX.SetIntArray("mapsetCourse", mapsetCourse);
  }

  public static bool GetBitmapCourse(int id) {
    int bits = 32;
    // Bit id lives in int id/32 at position id%32. For example, id 33 is index 1 with mask 1<<1 =
    // 2.
    int index = id / bits;
    int offset = id % bits;
    int mask = 1 << offset;
    return System.Convert.ToBoolean(mapsetCourse[index] & mask);
  }

  public static void SetBitmapCourse(int id, bool isFinish) {
    int bits = 32;
    int index = id / bits;
    int offset = id % bits;
    int mask = 1 << offset;
    if (isFinish) {
      mapsetCourse[index] = mapsetCourse[index] | mask;
    } else {
      mapsetCourse[index] = mapsetCourse[index] & (~mask);
    }

    // Each change is saved immediately.
    PlayerPrefsX.SetIntArray("mapsetCourse", mapsetCourse);
  }

  public static GameCourseData GetCourseData(int id) {
    return gameCourseDataList[id - 1];
  }
}
