/*
 * Declares one visit method for each graphic element, from the whole model down to boxes, labels
 * and braces. Each method takes caller-chosen data and returns an object.
 */
namespace BarModel.GraphicModel
{
	public interface BMGIVisitor
	{
		object VisitModel (BMGModel model, object data);
		object VisitBarPanel (BMGBarPanel bar, object data);
		object VisitBarTitle (BMGBarTitle title, object data);
		object VisitBox (BMGBox box, object data);
		object VisitBoxLabel (BMGBoxLabel label, object data);
		object VisitSideLabelPanel (BMGSideLabelPanel panel, object data);
		object VisitSideLabel (BMGSideLabel label, object data);
		object VisitBrace (BMGBrace brace, object data);
	}
}
