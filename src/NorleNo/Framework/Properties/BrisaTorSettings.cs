/*
 * Stores user-scoped layout data in a local settings file: docking layouts, toolbar layouts and
 * custom colors. Keys and XML documents are kept in separate arrays. Bar layouts exist in V2 and
 * V3 versions behind hidden properties. The public BarLayoutKeys and BarLayoutValues read V3 and
 * fall back to V2, and always write V3. When V2 layouts are read, some button commands are removed
 * from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Framework.Properties
{
  [System.Configuration.SettingsProvider(typeof(CyLocalFileSettingsProvider))]
  public sealed class BrisaTorSettings : CyApplicationSettingsBase
  {
    /// <summary>
    /// Upgrade runs once, on the first construction, and the flag is then cleared.
    /// </summary>
    public BrisaTorSettings()
    {
      if (UpgradeRequired)
      {
        Upgrade();
        UpgradeRequired = false;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue("true")]
    public bool UpgradeRequired
    {
      get
      {
        return ((bool)(this["UpgradeRequired"]));
      }
      set
      {
        this["UpgradeRequired"] = value;
      }
    }

    /// <summary>
    /// Null by default; no layouts are stored until a caller assigns arrays.
    /// </summary>
    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue(null)]
    public string[] DockLayoutKeys
    {
      get
      {
        return ((string[])(this["DockLayoutKeys"]));
      }
      set
      {
        this["DockLayoutKeys"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue(null)]
    public XmlDocument[] DockLayoutValues
    {
      get
      {
        return ((XmlDocument[])(this["DockLayoutValues"]));
      }
      set
      {
        this["DockLayoutValues"] = value;
      }
    }

    /// <summary>
    /// The versioned stores are hidden from the editor; callers use BarLayoutKeys and
    /// BarLayoutValues.
    /// </summary>
    [System.Configuration.UserScopedSetting(), EditorBrowsable(EditorBrowsableState.Never)]
    [System.Configuration.DefaultSettingValue(null)]
    public string[] BarLayoutKeys_V2
    {
      get
      {
        return ((string[])(this["BarLayoutKeys_V2"]));
      }
      set
      {
        this["BarLayoutKeys_V2"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Configuration.DefaultSettingValue(null)]
    public XmlDocument[] BarLayoutValues_V2
    {
      get
      {
        return ((XmlDocument[])(this["BarLayoutValues_V2"]));
      }
      set
      {
        this["BarLayoutValues_V2"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Configuration.DefaultSettingValue(null)]
    public string[] BarLayoutKeys_V3
    {
      get
      {
        return ((string[])(this["BarLayoutKeys_V3"]));
      }
      set
      {
        this["BarLayoutKeys_V3"] = value;
      }
    }

    [System.Configuration.UserScopedSetting()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Configuration.DefaultSettingValue(null)]
    public XmlDocument[] BarLayoutValues_V3
    {
      get
      {
        return ((XmlDocument[])(this["BarLayoutValues_V3"]));
      }
      set
      {
        this["BarLayoutValues_V3"] = value;
      }
    }

    public string[] BarLayoutKeys
    {
      get
      {
        // V2 keys are returned only while no V3 keys have been saved.
        return BarLayoutKeys_V3 ?? BarLayoutKeys_V2;
      }
      set
      {
        BarLayoutKeys_V3 = value;
      }
    }

    public XmlDocument[] BarLayoutValues
    {
      get
      {
        // Once V3 values exist, they are returned unchanged and V2 is ignored.
        XmlDocument[] layouts = BarLayoutValues_V3;
        if (layouts == null)
        {
          layouts = BarLayoutValues_V2;
          if (layouts != null)
          {
            // Matches are collected first and removed afterwards, because GetElementsByTagName
            // returns a live list and removing nodes during the loop would shift its indices.
            List<XmlNode> remove = new List<XmlNode>();
            foreach (XmlDocument xmlDocument in layouts)
            {
              if (xmlDocument != null)
              {
                try
                {
                  XmlNodeList nodes = xmlDocument.GetElementsByTagName("Command");
                  for (int I = 0; nodes != null && I < nodes.Count; I++)
                  {
                    try
                    {
                      XmlNode node = nodes[I];
                      // A Command node missing Type, Category or Name throws inside the inner try,
                      // so it is skipped and left in place.
                      if (node.Attributes["Type"].Value == "NorleNo.Framework.CyButtonCommand, BrisaTor")
                      {
                        // && binds tighter than ||, so this matches four Category/Name pairs:
                        // View/Zoom Out and FileEdit GoBack, GoForward and FindAllReferences.
                        if (node.Attributes["Category"].Value == "View" && node.Attributes["Name"].Value == "Zoom Out" ||
                            node.Attributes["Category"].Value == "FileEdit" && node.Attributes["Name"].Value == "GoBack" ||
                            node.Attributes["Category"].Value == "FileEdit" && node.Attributes["Name"].Value == "GoForward" ||
                            node.Attributes["Category"].Value == "FileEdit" && node.Attributes["Name"].Value == "FindAllReferences")
                        {
                          remove.Add(node);
                        }
                      }
                    }
                    catch (Exception ex)
                    {
                    }
                  }
                }
                catch (Exception ex)
                {
                }
              }
            }
            foreach (XmlNode removeNode in remove)
            {
              try
              {
                // Removal changes the V2 documents in place.
                removeNode.ParentNode.RemoveChild(removeNode);
              }
              catch(Exception ex)
              {
              }
            }
          }
          // The stripped V2 array is returned but not stored as V3. It reaches V3 only when a
          // caller assigns it through the setter, so until then the filtering is repeated on each
          // read.
          return layouts;
        }
        return layouts;
      }
      set
      {
        BarLayoutValues_V3 = value;
      }
    }

    /// <summary>
    /// The default is an XML-serialized array of sixteen ints.
    /// </summary>
    [System.Configuration.UserScopedSetting()]
    [System.Configuration.DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-8\"?><ArrayOfInt xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><int>14474460</int><int>8454143</int><int>15453831</int><int>9498256</int><int>11394815</int><int>13353215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int><int>16777215</int></ArrayOfInt>")]
    public int[] CustomColors
    {
      get
      {
        return ((int[])(this["CustomColors"]));
      }
      set
      {
        this["CustomColors"] = value;
      }
    }
  }
}
