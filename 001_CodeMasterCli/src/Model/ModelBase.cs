/*
 * Base class that lets models notify bound views of property changes through
 * INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace CodeMasterCli.Model
{
    public class ModelBase : INotifyPropertyChanged
    {
		private PropertyChangedEventHandler cp;
		
		public event PropertyChangedEventHandler PropertyChanged
		{			 
			// Subscribing swaps in a combined delegate with CompareExchange and retries if another
			// thread changed cp in the meantime, so concurrent adds are not lost; removal works
			// the same way.
			add{var d = cp;PropertyChangedEventHandler e;do{e = d;var n=(PropertyChangedEventHandler)Delegate.Combine(e,value);d = System.Threading.Interlocked.CompareExchange(ref cp,n,e);}while(d!=e);}
			remove{var d = cp;PropertyChangedEventHandler e;do{e = d;var n=(PropertyChangedEventHandler)Delegate.Remove(e,value);d = System.Threading.Interlocked.CompareExchange(ref cp,n,e);}while(d!=e);}
		}
		
		public void RaisePropertyChanged(string propertyName)  
		{          
			// Does nothing when no handler is attached; the sender passed is always this instance.
			if (cp != null) { cp(this, new PropertyChangedEventArgs(propertyName)); }
		}

    }
}
