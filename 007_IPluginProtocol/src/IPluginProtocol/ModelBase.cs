/*
 * Base for bindable models: subclasses call RaisePropertyChanged from their setters, and every
 * listener on PropertyChanged learns which property changed.
 */
using System.Windows;
using System.ComponentModel;

namespace IPluginProtocol
{
   public class ModelBase : INotifyPropertyChanged
   {
       public event PropertyChangedEventHandler PropertyChanged;

       public void RaisePropertyChanged(string propertyName)
       {
           // take a copy to prevent thread issues
           PropertyChangedEventHandler handler = PropertyChanged;
           // With no subscribers the event field is null, so the call is skipped.
           if (handler != null)
           {
               handler(this, new PropertyChangedEventArgs(propertyName));
           }
       }
   }
}
