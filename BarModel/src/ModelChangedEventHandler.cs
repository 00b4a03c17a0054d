/*
 * Declares the callback signature for model-change notifications, using the standard sender and
 * event-args pair.
 */
using System;

namespace BarModel
{
	public delegate void ModelChangedEventHandler (object sender, EventArgs e);
}
