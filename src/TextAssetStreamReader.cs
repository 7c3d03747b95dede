using System.IO;
using System.Text;
using UnityEngine;

public class TextAssetStreamReader
{
  /// <summary>
  /// A reader over the text resource at path, or null where there is none.
  /// </summary>
  public static StreamReader Create(string path)
  {
    TextAsset asset = Resources.Load(path) as TextAsset;
    if(asset == null)
      return null;
    return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(asset.text)));
  }
}
