using System;
using System.Collections.Generic;

namespace com.dravevik.general.promises {
	/// <summary>
	/// The listening side of a promise that carries no value; each member returns a promise to chain on.
	/// </summary>
	public interface IPromise {
		IPromise Catch(Action<Exception> onError);
		IPromise Done(Action onCompleted);
		IPromise Then(Func<IPromise> chain);
		IPromise ThenDo(Action action);
		IPromise ThenAll(params IPromise[] promises);
		IPromise ThenAll(IEnumerable<IPromise> promises);
		IPromise ThenRace(params IPromise[] promises);
		IPromise ThenRace(IEnumerable<IPromise> promises);
		IPromise ThenSequence(params Func<IPromise>[] fns);
		IPromise ThenSequence(IEnumerable<Func<IPromise>> fns);
	}

	/// <summary>
	/// The listening side of a promise that carries a value.
	/// </summary>
	/// <typeparam name="TPromised">The type of the promised value.</typeparam>
	public interface IPromise<TPromised> {
		IPromise<TPromised> Catch(Action<Exception> onError);
		IPromise<TPromised> Done(Action<TPromised> onCompleted);
		IPromise<TPromised> Done(Action onCompleted);
		IPromise<TConvertedT> Then<TConvertedT>(Func<TPromised, IPromise<TConvertedT>> chain);
		IPromise<TConvertedT> ThenIf<TConvertedT>(bool check, Func<TPromised, IPromise<TConvertedT>> chain);
		IPromise<TConverted> Transform<TConverted>(Func<TPromised, TConverted> transform);
		IPromise<TPromised> ThenDo(Action<TPromised> action);
		IPromise<TPromised> ThenDoIf(bool check, Action<TPromised> action);
		IPromise<IEnumerable<TPromised>> ThenAll(params IPromise<TPromised>[] promises);
		IPromise<IEnumerable<TPromised>> ThenAll(IEnumerable<IPromise<TPromised>> promises);
		IPromise<TPromised> ThenRace(params IPromise<TPromised>[] promises);
		IPromise<TPromised> ThenRace(IEnumerable<IPromise<TPromised>> promises);
	}
}
