using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
  /// <summary>
  /// represent an item to specify to the new PrivoNo wizard
  /// </summary>
  public abstract class CyNewPrjItem
  {
    /// <summary>
    /// the type of project pointed by the item
    /// </summary>
    public abstract CyPrjType PrjType
    { get; protected set; }

    /// <summary>
    /// the name of the project
    /// </summary>
    public string PrjName
    { get; protected set; }

    /// <summary>
    /// the cannonical directory for the project
    /// </summary>
    public string PrjCanDir
    { get; protected set; }

    public virtual string ProjectCanonicalName
    {
      // For example, PrjCanDir "C:\\w" and PrjName "p" give "C:\\w\\p.cyprj". Any existing
      // extension on the name is replaced.
      get { return Path.ChangeExtension(Path.Combine(PrjCanDir, PrjName), ".cyprj"); }
    }
  }

  public class CyMyTemplateProject : CyNewPrjItem
  {
    public CyMyTemplateProject(string name, string dir)
    {
      PrjName = name;
      PrjCanDir = dir;
    }

    public override CyPrjType PrjType
    {
      get { return CyPrjType.DESIGN; }
      // The type is fixed, so the setter does nothing.
      protected set { }
    }
  }

  public class CyExampleWkspItem : CyNewPrjItem
  {
    public CyExampleWkspItem(string wkspcCanonicalName)
    {
      // The name holds the full workspace path, so the directory is derived from it. This is why
      // ProjectCanonicalName returns PrjName instead of combining the two.
      PrjName = wkspcCanonicalName;
      PrjCanDir = Path.GetDirectoryName(wkspcCanonicalName);
    }

    public override string ProjectCanonicalName
    {
      get { return PrjName; }
    }

    #region Overrides of CyNewPrjItem

    public override CyPrjType PrjType
    {
      get { return CyPrjType.ZZZ; }
      protected set { }
    }

    #endregion
  }
}
