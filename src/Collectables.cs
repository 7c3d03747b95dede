/*
 * Keeps a list of barrel pickups placed in the world, loads them from a text file, draws each as
 * an entity and counts the ones the car drives into. Positions, rotations, flags and entities sit
 * in parallel arrays that share one index. Found state is stored in PlayerPrefs per index and
 * merged in on load. In editing mode (game.LOCAL_COLLECABLES), Update adds or removes entries by
 * rewriting the local file, reloading and redrawing. Otherwise Update tests the car position
 * against the barrels on each call.
 */
using System;
using System.IO;
using UnityEngine;

public class Collectables {
  //
  //  flags
  //
  public const int FLAG_FOUND = 1;
  public Vector3[] collectPositions;
  public Vector3[] collectEuler;
  public int[] collectFlags;
  public EntityObject[] entities;
  float pressTimer;
  //memory
  public int collectablesFound;

  public Collectables()
  {
    LoadCollectables();
    StartRenderAll();
  }

  public void StartRender(int idx)
  {
    if(entities[idx] != null)
      return;
    if((collectFlags[idx] & FLAG_FOUND) > 0)
      entities[idx] = new EntityObject("Props/Barrel/BarrelYellow");
    else
      entities[idx] = new EntityObject("Props/Barrel/BarrelRed");
    entities[idx].GetTransform().localPosition = collectPositions[idx];
    entities[idx].GetTransform().localEulerAngles = collectEuler[idx];
    entities[idx].GetTransform().localScale = new Vector3(0.6f,0.6f,0.6f);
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
    for(int i = 0; i < entities.Length; ++i)
      StartRender(i);
  }

  public void StopRenderAll()
  {
    for(int i = 0; i < entities.Length; ++i)
      StopRender(i);
  }

  /// <summary>
  /// The file holds a count line, then for each entry a skipped index line, two vectors read by
  /// game.ReadVector3 and a flags line. With no file, every array is empty.
  /// </summary>
  public void LoadCollectables()
  {
    StreamReader file = null;
    //  local
    if(game.LOCAL_COLLECABLES)
    {
      string path = Application.persistentDataPath + "/Collectables.txt";
      FileInfo fileInfo = new FileInfo(path);
      if(fileInfo != null && fileInfo.Exists)
        file = fileInfo.OpenText();
    }
    else//  resource
    {
      string path = "Config/Collectables";
      file = TextAssetStreamReader.Create(path);
    }
    //  use defaults
    if(file == null)
    {
      collectPositions = new Vector3[0];
      collectEuler = new Vector3[0];
      collectFlags = new int[0];
			entities = new EntityObject[0];
    }
    else
    {
      string text = file.ReadLine();
      int size = Convert.ToInt32(text);//Number of collectables
      collectPositions = new Vector3[size];
      collectEuler = new Vector3[size];
      collectFlags = new int[size];
      entities = new EntityObject[size];
      collectablesFound = 0;
      for(int i = 0; i < size; ++i)
      {
        file.ReadLine();//Skip
        collectPositions[i] = game.ReadVector3(file);
        collectEuler[i] = game.ReadVector3(file);
        text = file.ReadLine();
        collectFlags[i] = Convert.ToInt32(text);
        // PlayerPrefs overrides the flag stored in the file, so found state belongs to the entry's
        // index. Removing an entry makes each later entry take the saved state of the slot it
        // moves into.
        int check = PlayerPrefs.GetInt("CollectableFound_" + i);
        if(check > 0)
        {
          collectFlags[i] |= FLAG_FOUND;
          collectablesFound++;
        }
        else//force really
          collectFlags[i] &= ~FLAG_FOUND;
      }
			file.Close();
			file.Dispose();
    } 
  }

  /// <summary>
  /// Rewrites the whole local file with the current entries plus one new entry at the end, so the
  /// count line is the old length plus one. Found flags held in memory are written out as well.
  /// </summary>
  public void SaveAddCollectables(Vector3 pos, Vector3 euler, int flags)
  {
    string path = Application.persistentDataPath + "/Collectables.txt";
    StreamWriter file = null;
    FileInfo fileInfo = new FileInfo(path);
    if(!fileInfo.Exists)
      file = fileInfo.CreateText();
    else
    {
      fileInfo.Delete();
      file = fileInfo.CreateText();
    }
    int size = collectPositions.Length;
    file.WriteLine(size + 1);
    for(int i = 0; i < size; ++i)
    {
      file.WriteLine("Index : " + i);
      game.Write(file, collectPositions[i]);
      game.Write(file, collectEuler[i]);
      file.WriteLine(collectFlags[i]);
    }
    file.WriteLine("Index : " + size);
    game.Write(file, pos);
    game.Write(file, euler);
    file.WriteLine(flags);
    //close
    file.Close();
    file.Dispose();
  }

  public void SaveRemoveCollectables(int idx)
  {
    string path = Application.persistentDataPath + "/Collectables.txt";
    StreamWriter file = null;
    FileInfo fileInfo = new FileInfo(path);
    if(!fileInfo.Exists)
      file = fileInfo.CreateText();
    else
    {
      fileInfo.Delete();
      file = fileInfo.CreateText();
    }
    int size = collectPositions.Length;
    // An idx of -1, which DeleteNearestTo gives for an empty list, skips nothing and leaves the
    // count unchanged.
    file.WriteLine(idx >= 0 ? size - 1 : size);
    for(int i = 0; i < size; ++i)
    {
      if(i == idx)
        continue;
      file.WriteLine("Index : " + i);
      game.Write(file, collectPositions[i]);
      game.Write(file, collectEuler[i]);
      file.WriteLine(collectFlags[i]);
    }
    //close
    file.Close();
    file.Dispose();
  }

  /// <summary>
  /// Picks the entry at the smallest straight-line distance from pos, removes it through the file,
  /// and reloads every array, which also recreates all entities.
  /// </summary>
  public void DeleteNearestTo(Vector3 pos)
  {
    float smallest = 1000000000000f,
          dist;
    int idx = -1;
    //Best
    for(int i = 0; i < collectPositions.Length; ++i)
    {
      Vector3 delta = collectPositions[i] - pos;
      dist = delta.magnitude;
      if(dist < smallest)
      {
        idx = i;
        smallest = dist;
      }
    }
    //delete
    StopRenderAll();
    SaveRemoveCollectables(idx);
    LoadCollectables();
    StartRenderAll();
  }
  
  //
  //  HANDLERS
  //

  public void CollidedWith(int idx)
  {
    // A barrel that is not drawn is skipped, and StopRender below undraws this one, so each
    // collision fires once until the barrels are drawn again.
    if(entities[idx] == null)
      return;
    if((collectFlags[idx] & FLAG_FOUND) == 0)
    {
      collectablesFound++;
      game.mainScreen.AddTextRequest("Barrels Found: " + collectablesFound + "/" + collectPositions.Length);
      collectFlags[idx] |= FLAG_FOUND;
    }
    PlayerPrefs.SetInt("CollectableFound_" + idx, 1);
    StopRender(idx);
    Explosion.Create(collectPositions[idx],new Vector3(0,0,0),Explosion.Type.Medium);
    // The int overload of UnityEngine.Random.Range excludes the upper bound, so this gives 1 to 7.
    GameControlManager.Explode = UnityEngine.Random.Range(1,8);
    game.mainScreen.explosionTimer = 0.5f;
    if(game.mainScreen.airTime > 0.5f)
      game.mainScreen.chain++;
  }
  
  public void CheckCollisions(Vector3 pos)
  {
    for(int i = 0; i < collectPositions.Length; ++i)
    {
      
      Vector3 delta = collectPositions[i] - pos;
      float distSquared = delta.sqrMagnitude;
      // Compares the squared distance with 7 squared to avoid a square root, so any barrel within
      // 7 units counts. The break limits this to one collision per call.
      if(distSquared < 7 * 7)
      {
        CollidedWith(i);
        break;
      }
    }
  }
  
  public void Update(float elapsed)
	{
    // After an add or delete, a 2-second cooldown blocks further edits. The collision check below
    // still runs on every call in play mode.
    if(pressTimer > 0)
    {
      pressTimer -= elapsed;
    }
    else if(game.LOCAL_COLLECABLES)
    {
      bool b = Input.GetKeyDown(KeyCode.B);
      bool d = Input.GetKeyDown(KeyCode.D);
      if(b)
      {
        StopRenderAll();
        SaveAddCollectables(GameControlManager.carValues.position,GameControlManager.carValues.eulerRotation,0);
        LoadCollectables();
        StartRenderAll();
        pressTimer = 2f;
      }
      else if(d)
      {
        DeleteNearestTo(GameControlManager.carValues.position);
        pressTimer = 2f;
      }
    }
    if(!game.LOCAL_COLLECABLES)
      CheckCollisions(GameControlManager.carValues.position);
	}
}
