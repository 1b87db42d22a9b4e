/*
 * Base class that raises PropertyChanged on the UI thread, taking the caller's member name by
 * default; in a background task it raises nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Utils;

namespace Utils
{
  public class NotifyPropertyChanged : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
    {
      if( Helper.IsBackgroundTask )
      {
        // Cannot do the Dispatcher.Invoke() in background
        return;
      } 

      // The handler is read into a local before the null check, so the deferred UI-thread call
      // uses that same snapshot.
      var handler = PropertyChanged;
      if( null != handler )
      {
        // treat event in the UI thread
        Execute.OnUiThread(() => handler(this, new PropertyChangedEventArgs(propertyName)));
      }
    }
  }
}
