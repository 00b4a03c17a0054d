using System.Windows;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;
using BarModelUI;
using Microsoft.Win32;

namespace BarModelMaker.Services
{
    public partial class SaveAsSvgService : ISaveAsSvgService
    {
    }
}
