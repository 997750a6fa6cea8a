/*
 * Models one interrupt signal read from XML: a sequence of signal values split from a value
 * element on '|', plus an Action that says what to do and which signal cancels it. Action parses
 * its own child elements. For asset, playlist and layout actions, it builds a ConfiguredLayout
 * from its instruction the first time that property is read. Setting IsCancelled to true raises
 * OnCancelled for any subscribers. Clone makes a shallow copy that shares the sequence array and
 * the Action object.
 */
using System;
using System.Text;
using System.Xml;

namespace DrariRen.DraveVo.MiddleLayer.Interupt
{
  /// <summary>
  /// Defines the action that will be taken when a signal is received.
  /// </summary>
  public class InteruptSignal : ICloneable
  {
    /// <summary>
    /// Defines the action to take for a given interupt signal.
    /// </summary>
    public class Action
    {
      /// <summary>
      /// The type of action
      /// </summary>
      public enum ActionType
      {
        /// <summary>
        /// The numbering matters because actiontype is read as an integer and cast directly. The
        /// values 0 to 4 map to these members in order, and None is 999.
        /// </summary>
        SingleAsset = 0,
        PlayList,
        Layout,
        ExternalExecutable,
        HardwareControl,
        None = 999
      }

      string m_CancelSignal;
      int m_Duration;
      ActionType m_ActionType;
      string m_Instruction;
      DrariRen.DraveVo.MiddleLayer.Common.ConfiguredLayout m_ConfiguredLayout;

      /// <summary>
      /// Chained from the XML constructor, so any missing or empty element leaves empty text, a
      /// zero duration or ActionType.None.
      /// </summary>
      private Action()
      {
        m_CancelSignal = string.Empty;
        m_Duration     = 0;
        m_ActionType   = ActionType.None;
        m_Instruction  = string.Empty;
      }

      public Action(System.Xml.XmlNode node)
        : this()
      {
        XmlNode cancelNode = node.SelectSingleNode("cancelsignal");
        if (cancelNode != null && !string.IsNullOrEmpty(cancelNode.InnerText))
        {
          m_CancelSignal = cancelNode.InnerText;
        }

        XmlNode durationNode = node.SelectSingleNode("duration");
        if (durationNode != null && !string.IsNullOrEmpty(durationNode.InnerText))
        {
          // Convert.ToInt32 throws on non-numeric text, and the exception leaves the constructor.
          // The same applies to actiontype, where any number, such as 7, is cast without checking
          // that it is a defined member.
          m_Duration = Convert.ToInt32(durationNode.InnerText);
        }

        XmlNode actionNode = node.SelectSingleNode("actiontype");
        if (actionNode != null && !string.IsNullOrEmpty(actionNode.InnerText))
        {
          m_ActionType = (ActionType)Convert.ToInt32(actionNode.InnerText);
        }

        XmlNode instructionNode = node.SelectSingleNode("instruction");
        if (instructionNode != null && !string.IsNullOrEmpty(instructionNode.InnerText))
        {
          m_Instruction = instructionNode.InnerText;
        }
      }

      public string CancelSignal
      {
        get
        {
          return m_CancelSignal;
        }
      }
      public int Duration
      {
        get
        {
          return m_Duration;
        }
      }
      public ActionType Type
      {
        get
        {
          return m_ActionType;
        }
      }
      public string Instruction
      {
        get
        {
          return m_Instruction;
        }
        set
        {
          m_Instruction = value;
        }
      }
      public DrariRen.DraveVo.MiddleLayer.Common.ConfiguredLayout ConfiguredLayout
      {
        get
        {
          //Check that we have a configured layout
          if ((m_ActionType == ActionType.SingleAsset) || 
            (m_ActionType == ActionType.PlayList) || 
            (m_ActionType == ActionType.Layout))
          {
            //Check we have not already defined this layout, and that 
            //The instruction is not empty (No Layout defined)
            if (m_ConfiguredLayout == null && !string.IsNullOrEmpty(m_Instruction))
            {
              // The default layout name gets id 0. Any other instruction must be numeric text,
              // such as 12, which becomes the layout id while the same text is also passed as the
              // name. Non-numeric text makes Convert.ToInt32 throw from this getter.
              if (DrariRen.DraveVo.MiddleLayer.Common.Settings.DefaultLayoutName == m_Instruction)
              {
                m_ConfiguredLayout = new DrariRen.DraveVo.MiddleLayer.Common.ConfiguredLayout(
                           0,
                           m_Instruction,
                           DateTime.Now,
                           DateTime.MaxValue,
                           true,
                           DateTime.Now);
              }
              else
              {
                m_ConfiguredLayout = new DrariRen.DraveVo.MiddleLayer.Common.ConfiguredLayout(
                           Convert.ToInt32(m_Instruction),
                           m_Instruction,
                           DateTime.Now,
                           DateTime.MaxValue,
                           true,
                           DateTime.Now);
              }
            }
          }

          // Other action types, or an empty instruction, return null. A built layout is cached, so
          // later changes to Instruction do not rebuild it.
          return m_ConfiguredLayout;
        }
      }
    }

    public delegate void InterruptCancelledHandler();

    private string[] m_SignalSequence;
    private Action m_Action;
    private bool m_IsCancelled;

    public event InterruptCancelledHandler OnCancelled;

    private InteruptSignal()
    {
      m_Action      = null;
      m_IsCancelled = false;
    }

    public InteruptSignal(System.Xml.XmlNode node)
    {
      //Get the value
      System.Xml.XmlNode valueNode = node.SelectSingleNode("value");
      if (valueNode != null && !string.IsNullOrEmpty(valueNode.InnerText))
      {
        // For example, a value of 1|2|3 gives three entries and makes IsMultiSignal true. Without
        // a value element the sequence stays null, and IsMultiSignal and ToString then throw.
        m_SignalSequence = valueNode.InnerText.Split('|');
      }

      //Get the action node
      System.Xml.XmlNode actionNode = node.SelectSingleNode("action");
      if (actionNode != null)
      {
        // Without an action element, ActionToPerform returns null.
        m_Action = new Action(actionNode);
      }

      m_IsCancelled = false;
    }
    
    public string[] SignalSequence
    {
      get
      {
        return m_SignalSequence;
      }
    }

    public Action ActionToPerform
    {
      get
      {
        return m_Action;
      }
    }

    public bool IsMultiSignal
    {
      get
      {
        return m_SignalSequence.Length > 1 ? true : false;
      }
    }

    /// <summary>
    /// Cancels the Interrupt signal.
    /// </summary>
    public bool IsCancelled
    {
      get
      {
        return m_IsCancelled;
      }
      set
      {
        // Every assignment of true raises OnCancelled, even when the signal was already cancelled.
        // Assigning false raises nothing.
        m_IsCancelled = value;
        if (m_IsCancelled == true)
        {
          Cancelled();
        }
      }
    }

    /// <summary>
    /// Invokes the OnCancelled event.
    /// </summary>
    private void Cancelled()
    {
      // Checking for subscribers first avoids invoking a null delegate when none are attached.
      if (OnCancelled != null)
        OnCancelled();
    }

    /// <summary>
    /// A string representation of the signal sequence.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder stringRepresentation = new StringBuilder();

      for (int passcodeIndex = 0; passcodeIndex < m_SignalSequence.Length; passcodeIndex++)
      {
        // A comma follows each entry, so 1|2|3 renders as "1,2,3," with a trailing comma.
        stringRepresentation.AppendFormat("{0},", m_SignalSequence[passcodeIndex]);
      }

      return stringRepresentation.ToString();
    }

    #region ICloneable Members

    /// <summary>
    /// Creates a copy of this class.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // The private constructor leaves the clone uncancelled and without OnCancelled subscribers,
      // whatever state the source is in.
      InteruptSignal cloned = new InteruptSignal();
      // References are copied, not contents. The clone and the source share one sequence array and
      // one Action, including its cached layout and settable Instruction.
      cloned.m_SignalSequence = this.SignalSequence;
      cloned.m_Action = this.ActionToPerform;
      return cloned;
    }

    #endregion
  }
}
