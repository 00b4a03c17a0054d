using System.Windows;
using BarModel;

namespace BarModelMaker.Services.Interfaces
{
    /// <summary>
    /// Shows a statement dialog for the model; after a true result, Code holds the statement.
    /// </summary>
    public interface IEditStatementService
    {
        string Code { get; }

        bool? ShowDialog(BMModel model, Window owner);
    }

    public interface IAddBarService : IEditStatementService { }

    public interface IAddBoxService : IEditStatementService { }

    public interface IAddBoxLabelService : IEditStatementService { }

    public interface IAddSideLabelService : IEditStatementService { }

    public interface ICutBoxService : IEditStatementService { }

    public interface IShiftBoxService : IEditStatementService { }

    public interface IUpdateBoxService : IEditStatementService { }

    public interface IRatioConstraintService : IEditStatementService { }

    public interface IAdditiveConstraintService : IEditStatementService { }

    /// <summary>
    /// Shows the options dialog; a true result means the options were applied and saved.
    /// </summary>
    public interface IEditOptionsService
    {
        bool? ShowDialog(Window owner);
    }

    public interface ISaveAsSvgService { }
}
