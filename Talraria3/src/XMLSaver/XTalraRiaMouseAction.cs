/*
 * Converts mouse actions between objects and elements of the profile's XML document. Add rejects
 * duplicates and builds the element with makeMouseAction. It then appends that element under the
 * profile node returned by XTalraRiaProfile.GetXmlNode and can save the document. Reading goes the
 * other way: readAndConvertMouseAction creates an action named after the list, and readMouseAction
 * fills it from the Point and MouseButtons elements that follow the given node. The action is
 * added to the list only when that read succeeds. The shared static element names keep the writer
 * and the reader in step, and m_XAccess is used both to create nodes and to save.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Talraria3.XMLSaver
{
	/// <summary>
	/// Description of XTalraRiaMouseAction.
	/// </summary>
	class XTalraRiaMouseAction : XTalraRiaAction
	{
		/// <summary>
		/// The reader compares element names exactly, so renaming any of these stops saved files
		/// from being read.
		/// </summary>
		public static string xmlMouseAction_Point = "Point";
		/// <summary>
		/// Like Point, these names are matched exactly by readMouseAction. X and Y hold integers,
		/// and MouseButtons holds the enum's text.
		/// </summary>
		public static string xmlMouseAction_X = "X";
		public static string xmlMouseAction_Y = "Y";
		public static string xmlMouseAction_MouseButton = "MouseButtons";
		
		public XTalraRiaMouseAction(XAccess p_XmlDocument)
			: base(p_XmlDocument)
		{}
		
		#region Public Method
		/// <summary>
		/// Returns false without changing anything if the action already exists. Pass false for
		/// SaeveAfterAction to save once after a batch of adds.
		/// </summary>
		public bool Add(TalraRiaProfile talraRiaProfile, TalraRiaMouseAction talraRiaMouseAction, bool SaeveAfterAction = true )
		{
			// Duplicates are decided by the base method IsActionExist. The log line names the
			// process, the key and its long-press flag so that the rejected action can be
			// identified.
			if (IsActionExist(talraRiaProfile, talraRiaMouseAction))
			{
				Console.WriteLine("Error XTalraRiaMouseAction.Add : Action ever exist (ProcessName => {0}, KeyPress => {1}, IsLongPress => {2}",
				                  talraRiaProfile.ProcessName,
				                  talraRiaMouseAction.talraRiaKey,
				                  talraRiaMouseAction.talraRiaKey.IsLongPress);
			    return false;
			}

			XmlElement xMouseAction    = makeMouseAction(talraRiaMouseAction);
			
			XmlNode xActionsNode = XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile);
			
			xActionsNode.AppendChild(xMouseAction);
			
			// With false, the appended element stays only in memory until some later call to
			// m_XAccess.Save.
			if (SaeveAfterAction) {
				m_XAccess.Save();
			}

			return true;
		}

		/// <summary>
		/// This builds the action element, then Point and MouseButtons. For example, X=10, Y=20 and
		/// Left give
		/// &lt;Point&gt;&lt;X&gt;10&lt;/X&gt;&lt;Y&gt;20&lt;/Y&gt;&lt;/Point&gt;&lt;MouseButtons&gt;Left&lt;/MouseButtons&gt;.
		/// </summary>
		internal XmlElement makeMouseAction(TalraRiaMouseAction talraRiaMouseAction)
		{
		    // The shared action data is written first, then Point, then MouseButtons.
		    // readMouseAction expects Point directly after the node it is given and MouseButtons
		    // directly after Point.
		    XmlElement xTalraRiaMouseAction      = makeActionElement(talraRiaMouseAction);

            XmlElement xMouseAction_Point    =   m_XAccess.CreateElement(xmlMouseAction_Point);

            XmlElement xX               = m_XAccess.CreateElement(xmlMouseAction_X);
            // The reader accepts only non-negative integers here, and it parses X and Y with
            // int.Parse.
            XmlText    xXValue          = m_XAccess.CreateTextNode(talraRiaMouseAction.X.ToString());
            xX.AppendChild(xXValue);

            xMouseAction_Point.AppendChild(xX);

            XmlElement xY               = m_XAccess.CreateElement(xmlMouseAction_Y);
            XmlText    xYValue          = m_XAccess.CreateTextNode(talraRiaMouseAction.Y.ToString());
            xY.AppendChild(xYValue);

            xMouseAction_Point.AppendChild(xY);
            
			xTalraRiaMouseAction.AppendChild(xMouseAction_Point);

			XmlElement xMouseButtons    =   m_XAccess.CreateElement(xmlMouseAction_MouseButton);
			// Combined flags are written as "Left, Right", a form that Enum.Parse in
			// readMouseAction accepts.
			XmlText    xMouseButtonsText          = m_XAccess.CreateTextNode(talraRiaMouseAction.MouseButton.ToString());
			xMouseButtons.AppendChild(xMouseButtonsText);			
			xTalraRiaMouseAction.AppendChild(xMouseButtons);

			return xTalraRiaMouseAction;
		}

		/// <summary>
		/// Point must be the next sibling of xActionNode, with X then Y as its first children. The
		/// passed object is filled in place and returned; null is returned at the first mismatch,
		/// and X may already be set by then.
		/// </summary>
		internal TalraRiaMouseAction readMouseAction(XmlNode xActionNode, TalraRiaMouseAction newTalraRiaMouseAction)
		{
			// The checks below run in document order (Point, X, Y, MouseButtons). Each failure
			// logs the value it found and returns null, so no later element is examined.
			XmlNode xMouseActionNode_Point = xActionNode.NextSibling;
			if (xMouseActionNode_Point.NodeType != XmlNodeType.Element)
			{
				Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseActionNode_Point.NodeType => {0}", xMouseActionNode_Point.NodeType);
				newTalraRiaMouseAction = null;
				return newTalraRiaMouseAction;
			}
			else
			{
				if (xMouseActionNode_Point.Name != xmlMouseAction_Point)
				{
					Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseActionNode_Point.Name => {0}", xMouseActionNode_Point.Name);
					newTalraRiaMouseAction = null;
					return newTalraRiaMouseAction;
				}
				else
				{
					// An empty Point element, such as <Point/>, has no X to read and ends the read
					// here.
					if (!xMouseActionNode_Point.HasChildNodes)
					{
						Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseActionNode_Point.HasChildNodes => {0}", xMouseActionNode_Point.HasChildNodes);
						newTalraRiaMouseAction = null;
						return newTalraRiaMouseAction;
					}
					else
					{
						// Only the first child is examined, so a comment node placed before X
						// fails the type check.
						XmlNode xX = xMouseActionNode_Point.FirstChild;
						if (xX.NodeType != XmlNodeType.Element)
						{
							Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xX.NodeType => {0}", xX.NodeType);
							newTalraRiaMouseAction = null;
							return newTalraRiaMouseAction;
						}
						else
						{
							if (xX.Name != xmlMouseAction_X)
							{
								Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xX.Name => {0}", xX.Name);
								newTalraRiaMouseAction = null;
								return newTalraRiaMouseAction;
							}
							else
							{
								String stringX = xX.InnerText;
								
								// intX stays 0 when Parse throws, so the log shows the real value
								// only in the negative case. For example, "-5" logs -5, while
								// "abc" logs 0.
								int intX = 0;
								try
								{
									// A negative value is rejected by throwing, so it goes through
									// the same catch as a parse failure.
									intX = int.Parse(stringX);
									if (intX < 0)
									{
										throw new Exception();
									}
								}
								catch (Exception)
								{
									Console.WriteLine("Error XTalraRiaAction.readAction : intX => {0}", intX);
									newTalraRiaMouseAction = null;
									return newTalraRiaMouseAction;
								}
								
								newTalraRiaMouseAction.X = intX;
								
								// Y must be the very next sibling of X. Any other node in that
								// place ends the read.
								XmlNode xY = xX.NextSibling;
								if (xY.NodeType != XmlNodeType.Element)
								{
									Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xY.NodeType => {0}", xY.NodeType);
									newTalraRiaMouseAction = null;
									return newTalraRiaMouseAction;
								}
								else
								{
									if (xY.Name != xmlMouseAction_Y)
									{
										Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xY.Name => {0}", xY.Name);
										newTalraRiaMouseAction = null;
										return newTalraRiaMouseAction;
									}
									else
									{
									    String stringY = xY.InnerText;

                                        int intY = 0;
                                        try
                                        {
                                            // The same rule as for X applies. For example, "20"
                                            // sets Y to 20, while "-1" or an empty element ends
                                            // the read with null.
                                            intY = int.Parse(stringY);
                                            if (intY < 0)
                                            {
                                                throw new Exception();
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            Console.WriteLine("Error XTalraRiaAction.readAction : intX => {0}", intY);
                                            newTalraRiaMouseAction = null;
                                            return newTalraRiaMouseAction;
                                        }

                                        newTalraRiaMouseAction.Y = intY;

                                        // MouseButtons is read as the sibling of Point, not of Y.
                                        XmlNode xMouseButtons = xMouseActionNode_Point.NextSibling;
				                        if (xMouseButtons.NodeType != XmlNodeType.Element)
				                        {
					                        Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseButtons.NodeType => {0}", xMouseButtons.NodeType);
					                        newTalraRiaMouseAction = null;
					                        return newTalraRiaMouseAction;
				                        }
				                        else
				                        {
					                        if (xMouseButtons.Name != xmlMouseAction_MouseButton)
					                        {
						                        Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseButtons.Name => {0}", xMouseButtons.Name);
						                        newTalraRiaMouseAction = null;
						                        return newTalraRiaMouseAction;
					                        }
					                        else
					                        {
						                        // Text that Enum.Parse cannot convert throws and
						                        // ends the read with null. Numeric text is accepted
						                        // as well as names.
						                        MouseButtons mouseButtons;
						                        try
						                        {
							                        // ignoreCase is true, so "left" is read the same as
							                        // "Left".
							                        mouseButtons = (MouseButtons) Enum.Parse(typeof(MouseButtons) , xMouseButtons.InnerText, true);
						                        }
						                        catch
						                        {
							                        Console.WriteLine("Error XTalraRiaMouseAction.readMouseAction : xMouseButtons.InnerText => {0}", xMouseButtons.InnerText);
							                        newTalraRiaMouseAction = null;
							                        return newTalraRiaMouseAction;
						                        }
						                        
						                        newTalraRiaMouseAction.MouseButton = mouseButtons;
					                        }
				                        }
									}
								}
							}
						}
					}
				}
			}

			// This point is reached only when every check passed, and the object returned is the
			// same one the caller passed in.
			return newTalraRiaMouseAction;
		}

		/// <summary>
		/// The same list comes back whether or not the action was added, so a null from
		/// readMouseAction never reaches the caller.
		/// </summary>
		internal TalraRiaActionList readAndConvertMouseAction(XmlNode xActionNode, TalraRiaActionList newTalraRiaActionList)
		{
		    // The mouse action takes the list's Name.
		    TalraRiaMouseAction newTalraRiaMouseAction = new TalraRiaMouseAction(newTalraRiaActionList.Name);
			
			// A step that failed to read is left out of the list.
			if (readMouseAction(xActionNode, newTalraRiaMouseAction) != null)
			{
				newTalraRiaActionList.Add(newTalraRiaMouseAction);
			}
			
			// After a failed read the list is returned unchanged, and the failure shows only in
			// the console log.
			return newTalraRiaActionList;
		}

		#endregion Public Method
	}
}
