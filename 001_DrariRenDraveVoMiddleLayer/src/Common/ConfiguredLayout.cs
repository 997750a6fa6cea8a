/*
 * Holds one layout's ID, name, scheduled start and end, a deployed flag and a configuration time.
 * ID, Name and DeploymentTime are fixed when the object is built, while the schedule times and the
 * flag can be changed afterwards.
 */
using System;
namespace DrariRen.DraveVo.MiddleLayer.Common
{
  public class ConfiguredLayout : ISchedulable , ICloneable
  {

    #region "Constructors"
    /// <summary>
    /// Leaves every field at its default value: 0, null and DateTime.MinValue.
    /// </summary>
    protected ConfiguredLayout()
    {
    }

    public ConfiguredLayout(int id, string name, DateTime start, DateTime end, bool isDeployed, DateTime configureDate)
    {
      m_ID = id;
      m_Name = name;
      m_Start = start;
      m_End = end;
      m_IsDeployed = isDeployed;
      // The configureDate argument is the value that the DeploymentTime property returns.
      m_DeploymentTime = configureDate;
    }
    #endregion
    
    #region "Public Properties"
    public int ID
    {
      get { return m_ID; }
    }
    public string Name
    {
      get { return m_Name; }
    }
    public DateTime StartTime
    {
      get { return m_Start; }
      set { m_Start = value; }
    }
    
    public DateTime EndTime
    {
      get { return m_End; }
      set { m_End = value; }
    }
    public bool IsDeployed
    {
      get { return m_IsDeployed; }
      set { m_IsDeployed = value; }
    }
    public DateTime DeploymentTime
    {
      get { return m_DeploymentTime; }
    }
    #endregion
    
    #region "ICloneable Methods"
    public object Clone()
    {
      // A shallow copy is enough here because the only reference field is an immutable string, so
      // changing the copy's times or flag leaves the original unchanged.
      return this.MemberwiseClone();
    }
    #endregion
    
    #region "Private Objects"
    private int m_ID;
    private string m_Name;
    private DateTime m_Start;
    private DateTime m_End;
    private bool m_IsDeployed;
    private DateTime m_DeploymentTime;
    #endregion

  }
}
