using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
	/// <summary>
	/// Runtime-only wire between an output socket on one NodeVisualBase and an input
	/// socket on another. Not serialized; stores node references.
	/// </summary>
	internal class NodeConnection
	{
		public NodeVisualBase OutputNode { get; set; }

		public string OutputSocketName { get; set; }

		public NodeVisualBase InputNode { get; set; }

		public string InputSocketName { get; set; }

		/// <summary>
		/// The consuming end of the wire: the same node as <see cref="InputNode"/>.
		/// </summary>
		public NodeVisualBase FromNode => InputNode;

		/// <summary>
		/// The source end of the wire: the same node as <see cref="OutputNode"/>.
		/// </summary>
		public NodeVisualBase ToNode => OutputNode;

		/// <summary>
		/// The resolved output SocketVisual on OutputNode for drawing.
		/// </summary>
		public SocketVisual OutputSocket
		{
			get
			{
				// The socket is looked up by name on every get. It returns null if the node no
				// longer has a socket with that name, and the setter discards any value.
				return OutputNode.GetSockets().FirstOrDefault((SocketVisual x) => x.Name == OutputSocketName);
			}
			set
			{
			}
		}

		/// <summary>
		/// The resolved input SocketVisual on InputNode for drawing.
		/// </summary>
		public SocketVisual InputSocket
		{
			get
			{
				return InputNode.GetSockets().FirstOrDefault((SocketVisual x) => x.Name == InputSocketName);
			}
			set
			{
			}
		}

		/// <summary>
		/// Records this connection on the underlying object model: converts the output
		/// link into a <see cref="T:EVLAZA.PDMObjects.TriggerSource" /> and attaches
		/// it to the input socket.
		/// </summary>
		public void ApplyTriggerSource()
		{
			// Each lookup below bails out silently, so a wire with no matching model link changes
			// nothing in the model.
			if (OutputNode.nodeObj == null || InputNode.nodeObj == null)
			{
				return;
			}
			OutPutLink outputLink = OutputNode.nodeObj.OutputLinks?.FirstOrDefault((OutPutLink l) => l.OutputLinkName == OutputSocketName);
			if (outputLink == null)
			{
				return;
			}
			InputLink inputLink = InputNode.nodeObj.getInputLinks()?.FirstOrDefault((InputLink l) => l.InputLinkName == InputSocketName);
			if (inputLink == null)
			{
				return;
			}
			TriggerSource newTriggerSource = new TriggerSource
			{
				SourceObjectID = OutputNode.nodeObj.ObjectID,
				OutputLinkID = outputLink.OutputLinkID
			};
			// Logic and maths blocks bind inputs through expression variables rather than
			// SetTriggerSource. A socket without a mapping is ignored, and the generic path is
			// never reached for these types.
			if (InputNode.nodeObj is objLogicBlock logicBlock)
			{
				if (logicBlock.HasVariableMapping(InputSocketName))
				{
					logicBlock.SetVariableMapping(InputSocketName, newTriggerSource);
					// The results of these two calls are discarded; they are kept before the
					// expression is re-parsed.
					newTriggerSource.GetSourceName();
					newTriggerSource.GetLinkName();
					// The expression is re-parsed after the mapping changes, and the input-link
					// cache is then invalidated so sockets are rebuilt from the new mapping.
					logicBlock.ParsedExpressionJson = logicBlock.ParseExpression(logicBlock.Expression);
					logicBlock.InvalidateInputLinkCache();
				}
				return;
			}
			if (InputNode.nodeObj is objMathsBlock mathsBlock)
			{
				if (mathsBlock.HasVariableMapping(InputSocketName))
				{
					mathsBlock.SetVariableMapping(InputSocketName, newTriggerSource);
					newTriggerSource.GetSourceName();
					newTriggerSource.GetLinkName();
					mathsBlock.ParsedExpressionJson = mathsBlock.ParseExpression(mathsBlock.Expression);
					mathsBlock.InvalidateInputLinkCache();
				}
				return;
			}
			if (InputNode.nodeObj is objCANOutputMessage canOutputMessage)
			{
				if (InputSocketName == "BroadcastTrigger")
				{
					canOutputMessage.BroadCastTriggerSource = newTriggerSource;
					canOutputMessage.InvalidateInputLinkCache();
					return;
				}
				// Channel sockets are named like "Ch3 Data", which maps to Variables[2]. Names
				// that fail to parse, or channels outside 1..Count, are ignored.
				if (InputSocketName.StartsWith("Ch") && int.TryParse(InputSocketName.Replace("Ch", "").Replace(" Data", ""), out var channel) && channel > 0 && channel <= canOutputMessage.Variables.Count)
				{
					canOutputMessage.Variables[channel - 1].TriggerSource = newTriggerSource;
					canOutputMessage.Variables[channel - 1].InvalidateInputLinkCache();
				}
				return;
			}
			InputNode.nodeObj.SetTriggerSource(InputSocketName, newTriggerSource);
		}
	}
}
