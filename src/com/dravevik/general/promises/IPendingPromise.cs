using System;

namespace com.dravevik.general.promises {
	/// <summary>
	/// The settling side of a promise that carries no value.
	/// </summary>
	public interface IPendingPromise {
		void Resolve();
		void Reject(Exception ex);
	}

	/// <summary>
	/// The settling side of a promise that carries a value.
	/// </summary>
	/// <typeparam name="TPromised">The type of the promised value.</typeparam>
	public interface IPendingPromise<TPromised> {
		void Resolve(TPromised value);
		void Reject(Exception ex);
	}
}
