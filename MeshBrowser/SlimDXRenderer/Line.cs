/*
 * Edge between two vertex indices. When unoriented, the smaller index is stored first, so both
 * directions give equal keys under default struct equality.
 */
namespace MeshBrowser.SlimDXRenderer
{
  public struct Line
  {
    private int v1;

    public int V2
    {
      get { return v2; }
      set { v2 = value; }
    }
    private int v2;

    public int V1
    {
      get { return v1; }
      set { v1 = value; }
    }

    public Line(int v1, int v2, bool oriented)
    {
      if (oriented)
      {
        this.v1 = v1;
        this.v2 = v2;
      }
      else if (v1 < v2)
      {
        this.v1 = v1;
        this.v2 = v2;
      }
      else
      {
        this.v1 = v2;
        this.v2 = v1;
      }
    }
  }
}
