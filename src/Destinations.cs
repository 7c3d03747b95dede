/*
 * Holds route points loaded from a text file and guides the player through them by moving a single
 * marker entity to the chosen point. ChooseNextCheckPoint works out a heading, then either keeps
 * walking along neighbouring indices or scores all points with GetBestIdxs. At points flagged as
 * choices, it picks at random among close, forward-facing candidates and prefers unvisited ones.
 * checkPointIdx, previousPointIdx and lastCheckPos carry state between calls, and
 * StopRenderCheckPoint resets them. In editing mode, Update adds points of three kinds or deletes
 * the nearest one by rewriting the local file.
 */
using System;
using System.IO;
using UnityEngine;

public class Destinations {
  //  FLAGS
  //
  public const int FLAG_START = 1;
  public const int FLAG_CHOICE = 2;
  public const int FLAG_VISITED = 4;
  //  Local
  public Vector3 lastCheckPos;
  //  Save values
  public Vector3[] destPositions;
  public Vector3[] destEuler;
  public int[] destFlags;
  public EntityObject[] entities;
  public EntityObject checkEntity;
  //  consts
  public const float CHECKPOINT_DIST_MOD = 1f;
  /// <summary>
  /// Weight of the heading term in GetBestIdxs. Because dot + 1 runs from 0 to 2, direction adds up
  /// to 240 to a score before points behind are doubled.
  /// </summary>
  public const float CHECKPOINT_DIR_MOD = 120f;
  //  globals
  public int checkPointIdx = -1;
  /// <summary>
  /// A value of -1 means there is no earlier checkpoint, so ChooseNextCheckPoint takes its heading
  /// from the car rotation instead of movement.
  /// </summary>
  public int previousPointIdx = -1;
  float pressTimer;

  public Destinations()
  {
    LoadDestinations();
    StartRenderAll();
  }

  /// <summary>
  /// Fills 2500 points on a 50 by 50 grid spaced 100 apart at height 50, at index 50 * x + z. For x
  /// 2 and z 3 that is index 103 at (200, 50, 300). Flags start at zero and no entities are
  /// created.
  /// </summary>
  public void SetupGridDests()
  {
    int size = 50 * 50;
    destPositions = new Vector3[size];
    destEuler = new Vector3[size];
    destFlags = new int[size];
    entities = new EntityObject[size];
    for(int x = 0; x < 50; ++x)
    {
      for(int z = 0; z < 50; ++z)
      {
        destPositions[50 * x + z] = new Vector3(x * 100,50,z * 100);
        destEuler[50 * x + z]     = new Vector3(0,0,0);
      }
    }
  }

  public void StartRender(int idx)
  {
    if((destFlags[idx] & FLAG_START) > 0)
      entities[idx] = new EntityObject("Props/Barrel/BarrelYellow");
    else if((destFlags[idx] & FLAG_CHOICE) > 0)
      entities[idx] = new EntityObject("Props/Barrel/BarrelRed");
    else
      entities[idx] = new EntityObject("Props/Barrel/BarrelBlue");
    entities[idx].GetTransform().localPosition = destPositions[idx];
    entities[idx].GetTransform().localEulerAngles = destEuler[idx];
    entities[idx].GetTransform().localScale = new Vector3(0.3f,3f,0.3f);
  }

  public void StopRender(int idx)
  {
    if(entities[idx] == null)
      return;
    entities[idx].Disable();
    entities[idx] = null;
  }

  public void StartRenderAll()
  {
    if(!game.DEBUG_DESTINATIONS)
      return;
    for(int i = 0; i < entities.Length; ++i)
      StartRender(i);
  }

  public void StopRenderAll()
  {
    for(int i = 0; i < entities.Length; ++i)
      StopRender(i);
  }

  /// <summary>
  /// Uses the same layout as the collectables file: a count line, then for each point a skipped
  /// index line, two vectors and a flags line. Flags are kept exactly as read, including any
  /// visited bit that was saved.
  /// </summary>
  public void LoadDestinations()
  {
    StreamReader file = null;
    //  local
    if(game.LOCAL_DESTINATIONS)
    {
      string path = Application.persistentDataPath + "/Destinations.txt";
      FileInfo fileInfo = new FileInfo(path);
      if(fileInfo != null && fileInfo.Exists)
        file = fileInfo.OpenText();
    }
    else//  resource
    {
      string path = "Config/Destinations";
      file = TextAssetStreamReader.Create(path);
    }
    //  use defaults
    if(file == null)
    {
      destPositions = new Vector3[0];
      destEuler = new Vector3[0];
      destFlags = new int[0];
			entities = new EntityObject[0];
    }
    else
    {
      string text = file.ReadLine();
      int size = Convert.ToInt32(text);//Number of destinations
      destPositions = new Vector3[size];
      destEuler = new Vector3[size];
      destFlags = new int[size];
      entities = new EntityObject[size];
      for(int i = 0; i < size; ++i)
      {
        file.ReadLine();//Skip
        destPositions[i] = game.ReadVector3(file);
        destEuler[i] = game.ReadVector3(file);
        text = file.ReadLine();
        destFlags[i] = Convert.ToInt32(text);
      }
			file.Close();
			file.Dispose();
    } 
  }

  public void SaveAddDestinations(Vector3 pos, Vector3 euler, int flags)
  {
    string path = Application.persistentDataPath + "/Destinations.txt";
    StreamWriter file = null;
    FileInfo fileInfo = new FileInfo(path);
    if(!fileInfo.Exists)
      file = fileInfo.CreateText();
    else
    {
      fileInfo.Delete();
      file = fileInfo.CreateText();
    }
    int size = destPositions.Length;
    file.WriteLine(size + 1);
    for(int i = 0; i < size; ++i)
    {
      file.WriteLine("Index : " + i);
      game.Write(file, destPositions[i]);
      game.Write(file, destEuler[i]);
      file.WriteLine(destFlags[i]);
    }
    file.WriteLine("Index : " + size);
    game.Write(file, pos);
    game.Write(file, euler);
    file.WriteLine(flags);
    //close
    file.Close();
    file.Dispose();
  }

  public void SaveRemoveDestinations(int idx)
  {
    string path = Application.persistentDataPath + "/Destinations.txt";
    StreamWriter file = null;
    FileInfo fileInfo = new FileInfo(path);
    if(!fileInfo.Exists)
      file = fileInfo.CreateText();
    else
    {
      fileInfo.Delete();
      file = fileInfo.CreateText();
    }
    int size = destPositions.Length;
    file.WriteLine(idx >= 0 ? size - 1 : size);
    for(int i = 0; i < size; ++i)
    {
      if(i == idx)
        continue;
      file.WriteLine("Index : " + i);
      game.Write(file, destPositions[i]);
      game.Write(file, destEuler[i]);
      file.WriteLine(destFlags[i]);
    }
    //close
    file.Close();
    file.Dispose();
  }

  /// <summary>
  /// Picks the next checkpoint. The heading comes from the car rotation, or from the movement since
  /// the last call once there is a previous checkpoint (previousPointIdx >= 0).
  /// </summary>
  public void ChooseNextCheckPoint(Vector3 position)
  {
    //  Get facing direction
    //  of the current entity
    Vector3 dir = new Vector3(0,0,1);
    Quaternion quat = Quaternion.Euler(GameControlManager.carValues.eulerRotation);
    dir = quat * dir;
    if(previousPointIdx >= 0)
    {
      // If there was no movement since the last call, this vector is zero and Normalize leaves it
      // zero, so every dot product during scoring becomes 0.
      dir = position - lastCheckPos;
    }
    lastCheckPos = position;
    //Normalise dir
    dir.Normalize();
    if(checkPointIdx >= 0)
    {
      //  Middle of maze?
      if((destFlags[checkPointIdx] & FLAG_CHOICE) > 0)
      {
        //  New options needed
        ChooseCheckPoint(position, dir);
      }
      else
      {
        if(previousPointIdx >= 0)
        {
          // On a run of consecutive indices the route keeps going the same way: from previous 4 to
          // current 5, off is 1 and next is 6; from 5 to 4, next is 3. Past either end of the
          // array it falls back to scoring.
          if(previousPointIdx == checkPointIdx - 1 ||
            previousPointIdx == checkPointIdx + 1)
          {
            int off = checkPointIdx - previousPointIdx;
            int next = checkPointIdx + off;
            if(next >= 0 && next < destPositions.Length)
            {
              SelectIdx(next);
              return;
            }
          }
        }
        //  Pick the next one, best.
        SelectBestCheckPoint(position, dir);
      }
    }
    else
    {
      //  Pick the next one, best.
      SelectBestCheckPoint(position, dir);
    }
  }

  /// <summary>
  /// Returns numScores slots ordered from lowest score, with -1 in any unfilled slot. The current
  /// checkpoint is never a candidate.
  /// </summary>
  public int[] GetBestIdxs(int numScores, Vector3 position, Vector3 forwardsDirection, float cutoff = 10000000000f)
  {
    //Scores
    float[] scores = new float[numScores];
    int[] idxs = new int[numScores];
    for(int i = 0; i < numScores; ++i)
    {
      scores[i] = 1000000f;
      idxs[i] = -1;
    }
    //  Go through every destination, and pick the best option
    for(int i = 0; i < destPositions.Length; ++i)
    {
      if(i == checkPointIdx)
        continue;
      Vector3 delta = destPositions[i] - position;
      float dist = delta.magnitude;
      delta.Normalize();
      // -delta points from the candidate back toward position, so a point straight ahead gives dot
      // -1 and one straight behind gives dot 1. At 100 units ahead the score is 100. At 100 units
      // behind it is 100 + 240 = 340, then doubled to 680.
      float dot = Vector3.Dot(-delta, forwardsDirection);
      float score = (CHECKPOINT_DIST_MOD * dist) + 
                    (CHECKPOINT_DIR_MOD * (dot + 1));
      //reverse?
      if(dot > 0)
      {
        score *= 2;
      }
      // Insertion into the sorted list: the first slot with a higher score takes the new entry,
      // later entries shift down one, and the last one drops off.
      for(int j = 0; j < numScores; ++j)
      {
        if(score < scores[j])
        {
          for(int k = numScores - 1; k > j; --k)
          {
            scores[k] = scores[k - 1];
            idxs[k] = idxs[k - 1];
          }
          scores[j] = score;
          idxs[j] = i;
          break;
        }
      }
    }
    //  if the score is TOO HIGH, then ignore
    for(int j = 1; j < numScores; ++j)
    {
      // Keeps only candidates within cutoff times the best score. With cutoff 1.3 and a best score
      // of 100, a second at 140 is dropped but one at 125 stays. The default cutoff keeps
      // everything.
      if(scores[j] > scores[0] * cutoff)
      {
        idxs[j] = -1;
      }
    }
    //return best
    return idxs;
  }

  /// <summary>
  /// Negative indices are ignored, which keeps the current checkpoint. checkEntity must already
  /// exist; ChooseCheckPoint and SelectBestCheckPoint create it before calling this.
  /// </summary>
  public void SelectIdx(int idx)
  {
    if(idx < 0)
      return;
    previousPointIdx = checkPointIdx;
    checkPointIdx = idx;
    checkEntity.GetTransform().localPosition = destPositions[checkPointIdx];
    checkEntity.GetTransform().localEulerAngles = new Vector3(0,0,0);
    checkEntity.GetTransform().localScale = new Vector3(13,1000,13);
    destFlags[checkPointIdx] |= FLAG_VISITED;
  }

  public void ChooseCheckPoint(Vector3 position, Vector3 forwardsDirection)
  {
    //  Create entity if needed.
    if(checkEntity == null)
    {
      // Visited flags are cleared only when this method creates the marker. If
      // SelectBestCheckPoint created it first, earlier visited flags are kept.
      checkEntity = new EntityObject("primitives/hexa.gengon");
      //Clear the flags here sadly.
      for(int i = 0; i < destFlags.Length; ++i)
      {
        destFlags[i] &= ~FLAG_VISITED;
      }
    }
    //  Get the best
    const int numScores = 5;
    int[] choices = GetBestIdxs(numScores, position, forwardsDirection, 1.3f);
    //  Pick a random one.
    int choice = -1;
    int realChoice = 0;
    bool anyUnvisited = false;
    for(int i = 0; i < numScores; ++i)
    {
      if(choices[i] >= 0)
      {
        realChoice++;
        if((destFlags[choices[i]] & FLAG_VISITED) == 0)
          anyUnvisited = true;
      }
    }
    // When at least one candidate is unvisited, the visited ones are removed and realChoice
    // recounts what is left, so the random pick below only lands on unvisited points.
    if(anyUnvisited)
    {
      //  Choose only the BEST result
      realChoice = 0;
      for(int i = 0; i < numScores; ++i)
      {
        if(choices[i] >= 0 && (destFlags[choices[i]] & FLAG_VISITED) > 0)
        {
          choices[i] = -1;
        }
        if(choices[i] >= 0)
          realChoice++;
      }
    }
    // Draws random slots until it hits one that is not -1; with no candidate at all, choice stays
    // -1 and SelectIdx keeps the current checkpoint.
    while(choice < 0 && realChoice > 0)
    {
      // The int overload of Range gives 0 to 4 here. Since realChoice > 0 guarantees some slot is
      // not -1, the loop ends.
      choice = choices[UnityEngine.Random.Range(0, numScores)];
    }
    if(game.DEBUG_DESTINATIONS)
    game.mainScreen.AddTextRequest("Choices: " + realChoice);
    SelectIdx(choice);
  }

  public void SelectBestCheckPoint(Vector3 position, Vector3 forwardsDirection)
  {
    //  Create entity if needed.
    if(checkEntity == null)
    {
      checkEntity = new EntityObject("primitives/hexa.gengon");
    }
    //  Get the best
    const int numScores = 1;
    // With one slot and the default cutoff, the single lowest score wins. If there are no other
    // points the result is -1, which leaves the checkpoint as it is.
    int[] choices = GetBestIdxs(numScores, position, forwardsDirection);
    SelectIdx(choices[0]);
  }
  
  public void StopRenderCheckPoint()
  {
    if(checkEntity == null)
      return;
    checkEntity.Disable();
    checkEntity = null;
    // Clearing both indices makes the next ChooseNextCheckPoint take its heading from the car
    // rotation and score every point.
    previousPointIdx = -1;
    checkPointIdx = -1;
  }
  
  public void DeleteNearestTo(Vector3 pos)
  {
    float smallest = 1000000000000f,
          dist;
    int idx = -1;
    //Best
    for(int i = 0; i < destPositions.Length; ++i)
    {
      Vector3 delta = destPositions[i] - pos;
      dist = delta.magnitude;
      if(dist < smallest)
      {
        idx = i;
        smallest = dist;
      }
    }
    //delete
    StopRenderAll();
    SaveRemoveDestinations(idx);
    LoadDestinations();
    StartRenderAll();
  }
  
  //
  //  HANDLERS
  //

  public void Update(float elapsed)
	{
    // Any add or delete sets a 2-second cooldown, during which the method returns at once.
    if(pressTimer > 0)
    {
      pressTimer -= elapsed;
      return;
    }
    if(game.LOCAL_DESTINATIONS)
    {
      bool addPlain = Input.GetAxis("Fire3") > 0.5f;
      bool addStart = Input.GetAxis("Jump") > 0.5f;
      bool addChoice = Input.GetAxis("Fire2") > 0.5f;
      bool d = Input.GetKeyDown(KeyCode.D);
      if(addStart)
      {
        StopRenderAll();
        SaveAddDestinations(GameControlManager.carValues.position,GameControlManager.carValues.eulerRotation,FLAG_START);
        LoadDestinations();
        StartRenderAll();
        pressTimer = 2f;
      }
      else if(addChoice)
      {
        StopRenderAll();
        SaveAddDestinations(GameControlManager.carValues.position,GameControlManager.carValues.eulerRotation,FLAG_CHOICE);
        LoadDestinations();
        StartRenderAll();
        pressTimer = 2f;
      }
      else if(addPlain)
      {
        StopRenderAll();
        SaveAddDestinations(GameControlManager.carValues.position,GameControlManager.carValues.eulerRotation,0);
        LoadDestinations();
        StartRenderAll();
        pressTimer = 2f;
      }
      else if(d)
      {
        DeleteNearestTo(GameControlManager.carValues.position);
        pressTimer = 2f;
      }
    }
	}
}
