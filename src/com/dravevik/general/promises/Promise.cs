using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace com.dravevik.general.promises {

	/// <summary>
	/// Encapsulates a future value.
	/// </summary>
	/// <typeparam name="TPromised">The type of the future (promised) value.</typeparam>
	public class Promise<TPromised> : IPromise<TPromised>, IPendingPromise<TPromised> {


		#region Private instance fields

        // Store the exception we reject this promise with
        private Exception _rejectionException;

        // Store the value we resolve this promise with
		private TPromised _resolveValue;

		// When a promise is rejected this handlers are called
		private List<Action<Exception>> _errorHandlers;

		// When a promise is resolved, this handlers are called
		private List<Action<TPromised>> _valueCompletedHandlers;

		// Handlers having no argument, just a flags
		private List<Action> _completedHandlers;

		/// <summary>
		/// Gets the current state of the promise (whether it is pending, resolved or rejected).
		/// </summary>
		private PromiseState CurState { get; set; }

		#endregion

		#region Ctors

		/// <summary>
		/// Allocates a new instance of the <see cref="Promise{TP}"/> class.
		/// </summary>
		public Promise() {
			// A promise settles once, from PENDING to RESOLVED or REJECTED. Handlers run
			// synchronously on the thread that settles it, and there is no locking.
			CurState = PromiseState.PENDING;
		}

		/// <summary>
		/// Allocates and initializes a new instance of the <see cref="Promise{TP}"/> class.
		/// </summary>
		/// <param name="resolver">The action that is called, passing it the resolve and reject method handles to resolve or reject the promise.</param>
		public Promise(Action<Action<TPromised>, Action<Exception>> resolver) {
			CurState = PromiseState.PENDING;

			try {
				// The resolver runs synchronously inside the constructor. If it throws after
				// already settling the promise, Reject throws ApplicationException out of the
				// constructor.
				resolver(Resolve, Reject);
			}
			catch (Exception ex) {
				Reject(ex);
			}
		}
		
		#endregion


		/// <summary>
		/// Clears all the event handler that we could have appears in either error, resolved or no-argument functions.
		/// </summary>
		private void ClearHandlers() {
			// Once settled, new handlers take the immediate path in Catch and Done, so these lists
			// are never needed again.
			_errorHandlers = null;
			_valueCompletedHandlers = null;
			_completedHandlers = null;
		}

		#region IPendingPromise<TPromised> Members

		/// <summary>
		/// Rejects the current promise due to some error.
		/// </summary>
		/// <param name="ex">The exception that is thrown to reject the promise.</param>
		public void Reject(Exception ex) {
			// Every rejection is logged, including a second attempt that is about to throw.
			UnityEngine.Debug.LogError("Failed to resolve promise, " + ex);
			if (CurState != PromiseState.PENDING) {
				throw new ApplicationException("Attempt to reject a promise that is already in state: " + CurState + ", a promise can only be rejected when it is still in state: " + PromiseState.PENDING);
			}

			// State is set before handlers run, so a handler that calls Catch runs immediately
			// instead of adding to the list being iterated.
			_rejectionException = ex;
			CurState = PromiseState.REJECTED;

			// Releases all the handlers that are waiting this rejection.
			if (_errorHandlers != null) {
				// Handlers run in registration order. One that throws stops the rest and
				// propagates out of Reject.
				_errorHandlers.Each(handler => {
					handler(_rejectionException);
				});
				
			}

			// Clears event handlers because this object cannot be used to process them
			ClearHandlers();
		}

		/// <summary>
		/// Promises a value which the promise.
		/// </summary>
		/// <param name="value">The value to promise.</param>
		public void Resolve(TPromised value) {
			if (CurState != PromiseState.PENDING) {
				throw new ApplicationException("Attempt to resolve a promise that is already in state: " + CurState + ", a promise can only be resolved when it is still in state: " + PromiseState.PENDING);
			}

			// As in Reject, state is set first, so handlers that attach more Done calls have them
			// run at once.
			_resolveValue = value;
			CurState = PromiseState.RESOLVED;

			// Releases all the handlers that are waiting this resolution.
			if (_valueCompletedHandlers != null) {
				// All value handlers run before any no-argument handler, whatever order they were
				// registered in.
				_valueCompletedHandlers.Each(handler => {
					handler(_resolveValue);
				});

			}

			// Releases all the handlers that are waiting this resolution.
			if (_completedHandlers != null) {
				_completedHandlers.Each(handler => {
					handler();
				});
			}

			// Clears event handlers because this object cannot be used to process them
			ClearHandlers();
		}

		#endregion

		#region IPromise<T> Members

		/// <summary>
		/// Adds a exception handler to the promise allowing object to process an error that occur during the processing
		/// of the promise.
		/// </summary>
		/// <param name="onError">The on error action to include in the promise.</param>
		/// <returns>This <see cref="IPromise{TP}"/>.</returns>
		public IPromise<TPromised> Catch(Action<Exception> onError) {

			// When pending, the handler is queued; when rejected, it runs now. On a resolved
			// promise it is dropped and never called.
			if (CurState == PromiseState.PENDING) {
				if (_errorHandlers == null) {
					_errorHandlers = new List<Action<Exception>>();
				}
				_errorHandlers.Add(onError);
			}
			else if (CurState == PromiseState.REJECTED) {
				// Release the event handlers
				onError(_rejectionException);
			}

			// Returns promise
			return this;
		}


		/// <summary>
		/// Adds a success handler to this operation which returns the resolved value once this operation
		/// is resolved.
		/// </summary>
		/// <param name="onCompleted">The callback that is called when promise is completed.</param>
		/// <returns>This <see cref="IPromise{TP}"/>.</returns>
		public IPromise<TPromised> Done(Action<TPromised> onCompleted) {

			// On a rejected promise the handler is dropped and never called.
			if (CurState == PromiseState.PENDING) {

				if (_valueCompletedHandlers == null) {
					_valueCompletedHandlers = new List<Action<TPromised>>();
				}
				_valueCompletedHandlers.Add(onCompleted);

			}
			else if (CurState == PromiseState.RESOLVED) {
				// Release the event handlers
                onCompleted(_resolveValue);
			}

			// Returns promise
			return this;
		}

		/// <summary>
		/// Adds a success handler to this operation which is called once this operation
		/// is resolved.
		/// </summary>
		/// <param name="onCompleted">The callback that is called when promise is completed.</param>
		/// <returns>This <see cref="IPromise{TP}"/>.</returns>
		public IPromise<TPromised> Done(Action onCompleted) {

			if (CurState == PromiseState.PENDING) {

				if (_completedHandlers == null) {
                    _completedHandlers = new List<Action>();
				}
				_completedHandlers.Add(onCompleted);

			}
			else if (CurState == PromiseState.RESOLVED) {
				// Release the event handlers
				onCompleted();
			}

			// Returns promise
			return this;
		}

		/// <summary>
		/// Adds a success handler to this operation which chains the operation a set of another operations each returning
		/// a IPromise<TConvertedT>. Allows you to chain a set of asynchronous operations one after the other.
		/// Additionally a single error handler is called for any errors that may occur in this promise or any of the
		/// chained operations.
		/// </summary>
		/// <typeparam name="TConvertedT">The type of the output promise.</typeparam>
		/// <param name="chain">The <see cref="System.Func{T, TResult}" /> to apply to the elements in the source sequence and
		/// return would extract the <see cref="IPromise{TP}"/> which brings the information of
		/// future. Ideally you want the <see cref="Promise{TP}.Then{TT}"/> method.</param>
		/// <returns>
		/// A new <see cref="IPromise{TOut}"/> which will encapsulate both the current promise and
		/// the extracted inner promise.
		/// </returns>
		public IPromise<TConvertedT> Then<TConvertedT>(Func<TPromised, IPromise<TConvertedT>> chain) {
			// The result rejects if this promise rejects, if chain throws, or if the promise chain
			// returns rejects. Otherwise it takes the chained value.
			Promise<TConvertedT> resultPromise = new Promise<TConvertedT>();

			Catch(e => resultPromise.Reject(e));
			Done(v => {
				try {
					// A null from chain throws NullReferenceException on the next line, which
					// rejects the result.
					IPromise<TConvertedT> chainedPromise = chain(v);
					chainedPromise.Catch(e => resultPromise.Reject(e));
					chainedPromise.Done((chainedValue) => {
						resultPromise.Resolve(chainedValue);
					});
				}
				catch (Exception caughtExceotion) when (resultPromise.CurState == PromiseState.PENDING) {
					resultPromise.Reject(caughtExceotion);
				}
			});

			return resultPromise;
		}

		/// <summary>
		/// Adds a success handler to this operation which chains the operation a set of another operations each returning
		/// a IPromise<TConvertedT>. Allows you to chain a set of asynchronous operations one after the other.
		/// Additionally a single error handler is called for any errors that may occur in this promise or any of the
		/// chained operations.
		/// </summary>
		/// <typeparam name="TConvertedT">The type of the output promise.</typeparam>
		/// <param name="check">The check to see if we should perform the chain at all, or skip it</param>
		/// <param name="chain">The <see cref="System.Func{T, TResult}" /> to apply to the elements in the source sequence and
		/// return would extract the <see cref="IPromise{TP}"/> which brings the information of
		/// future. Ideally you want the <see cref="Promise{TP}.Then{TT}"/> method.</param>
		/// <returns>
		/// A new <see cref="IPromise{TOut}"/> which will encapsulate both the current promise and
		/// the extracted inner promise.
		/// </returns>
		public IPromise<TConvertedT> ThenIf<TConvertedT>(bool check, Func<TPromised, IPromise<TConvertedT>> chain) {
			if (check)
				return Then(chain);
			// With check false the chain is skipped: this same instance is returned where it is
			// also an IPromise<TConvertedT>, else a promise of the value where it is a
			// TConvertedT, or of the type's default.
			return this as IPromise<TConvertedT> ?? Transform(v => v is TConvertedT converted ? converted : default(TConvertedT));
		}

		/// <summary>
		/// Adds a success handler to this operation which chains the operation a set of another operations each returning
		/// a of TOut. Allows you to chain a set of asynchronous operations one after the other.
		/// Additionally a single error handler is called for any errors that may occur in this promise or any of the
		/// chained operations.
		/// </summary>
		/// <typeparam name="TConverted">The type of the output promise.</typeparam>
		/// <param name="transform">The <see cref="System.Func{T, TResult}" /> to apply to the elements in the source sequence.</param>
		/// <returns>
		/// A new <see cref="IPromise{TOut}"/> which will encapsulate the current promise.
		/// </returns>
		public IPromise<TConverted> Transform<TConverted>(Func<TPromised, TConverted> transform) {

			Promise<TConverted> resultPromise = new Promise<TConverted>();

			// Returns Catch() or Done() on this new promise
			Catch(e => resultPromise.Reject(e));
			Done(v => {
				try {
					// An exception from transform rejects the result instead of reaching the
					// caller of Resolve.
					TConverted convertedResult = transform(v);
					resultPromise.Resolve(convertedResult);
				}
				catch (Exception catchedEx) when (resultPromise.CurState == PromiseState.PENDING) {
					resultPromise.Reject(catchedEx);
				}
			});

			// Returns the new promise
			return resultPromise;
		}

        /// <summary>
        /// When a resolve value would be sent to the chain we do the specified action based off of the value.
        /// Useful for performing side-effect producing operations after a resolved.
        /// </summary>
        /// <param name="action">The <see cref="Action{TP}" /> to take when we resolve/complete with the value.</param>
        /// <returns>
        /// A new <see cref="IPromise{TOut}"/> which will encapsulate the current promise.
        /// </returns>
        public IPromise<TPromised> ThenDo(Action<TPromised> action) {
			return this.Then(
				value => {
					action(value);
					// By the time this runs this promise is already resolved, so Then passes the
					// same value straight on. The result is a new promise, and an exception from
					// action rejects it.
					return this;
				});
		}

		/// <summary>
		/// Conditionally when a resolve value would be sent to the chain we do the specified action based off of the value.
		/// Useful for performing side-effect producing operations after a resolved.
		/// </summary>
		/// <param name="check">The check to see if we should perform the action at all, or skip it</param>
		/// <param name="action">The <see cref="Action{TP}" /> to take when we resolve/complete with the value.</param>
		/// <returns>
		/// A new <see cref="IPromise{TOut}"/> which will encapsulate the current promise.
		/// </returns>
		public IPromise<TPromised> ThenDoIf(bool check, Action<TPromised> action) {
			if (check)
				return ThenDo(action);
			// With check false this instance itself is returned, not a new promise.
			return this;
		}

		/// <summary>
		/// Waits until all the given promises are resolved and then returns the resolved values. If any of the promises fails
		/// the error handler is called.
		/// </summary>
		/// <param name="promises">The list promises from which we extract the resolved values.</param>
		/// <returns>
		/// A <see cref="IPromise{TOut}"/> that encapsulates all the input promises.
		/// </returns>
		public IPromise<IEnumerable<TPromised>> ThenAll(params IPromise<TPromised>[] promises) {
			return ThenAll(promises as IEnumerable<IPromise<TPromised>>);
		}

		/// <summary>
		/// Waits until all the given promises are resolved and then returns the resolved values. If any of the promises fails
		/// the error handler is called.
		/// </summary>
		/// <param name="promises">The list promises from which we extract the resolved values.</param>
		/// <returns>
		/// A <see cref="IPromise{TOut}"/> that encapsulates all the input promises.
		/// </returns>
		public IPromise<IEnumerable<TPromised>> ThenAll(IEnumerable<IPromise<TPromised>> promises) {
			// Waits on the given promises only; this promise's own state and value play no part.
			return Promise<TPromised>.All(promises);
		}

		/// <summary>
		/// when a list of other promises are all completed, this promise is resolved.
		/// </summary>
		/// <param name="promises">The list of promises to resolve on</param>
		/// <returns>An IPromise that is pending until all other promises are complete.</returns>
		public static IPromise<IEnumerable<TPromised>> All(params IPromise<TPromised>[] promises) {
			return Promise<TPromised>.All(promises as IEnumerable<IPromise<TPromised>>);
		}

		/// <summary>
		/// when a list of other promises are all completed, this promise is resolved.
		/// </summary>
		/// <param name="promises">The list of promises to resolve on</param>
		/// <returns>An IPromise that is pending until all other promises are complete.</returns>
		public static IPromise<IEnumerable<TPromised>> All(IEnumerable<IPromise<TPromised>> promises) {
			// The sequence is enumerated once, here.
			IPromise<TPromised>[] promisesArray = promises.ToArray();

			// With no inputs, returns an already resolved promise holding an empty sequence.
			if (promisesArray.Length == 0) {
				IEnumerable<TPromised> emptyArray = LinqExts.Empty<TPromised>();
				return Promise<IEnumerable<TPromised>>.Resolved(emptyArray);
			}

			int remainingCount = promisesArray.Length;
			// Results are stored by input index, so output order follows the inputs, not
			// completion order. If B resolves before A, the result is still [a, b].
			TPromised[] results = new TPromised[remainingCount];

			Promise<IEnumerable<TPromised>> resultPromise = new Promise<IEnumerable<TPromised>>();

			// Inputs that are already settled fire their handlers during this loop, so the result
			// may be settled before All returns.
			promisesArray.Each((promise, index) => {

				// Returns Catch() method to handle the exception if any occurs.
				promise.Catch(ex => {
					// Only the first rejection counts; later ones are ignored because Reject on a
					// settled promise throws.
					if (resultPromise.CurState == PromiseState.PENDING) {
						// If root promise is still pending
						resultPromise.Reject(ex);
					}
				}).Done(result => {
					results[index] = result;

					// A rejected input never decrements the count, so once anything rejects the
					// count cannot reach 0 and Resolve is never reached.
					if (--remainingCount <= 0) {
						// The results array itself is handed over as the sequence.
						resultPromise.Resolve(results);
					}
				});
			});

			return resultPromise;
		}

		/// <summary>
		/// Returns a promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.
		/// </summary>
		/// <param name="promises">IEnumerable or array of promise objects.</param>
		/// <returns>A single promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.</returns>
		public IPromise<TPromised> ThenRace(params IPromise<TPromised>[] promises) {
			return ThenRace(promises as IEnumerable<IPromise<TPromised>>);
		}

		/// <summary>
		/// Returns a promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.
		/// </summary>
		/// <param name="promises">IEnumerable of promise objects.</param>
		/// <returns>A single promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.</returns>
		public IPromise<TPromised> ThenRace(IEnumerable<IPromise<TPromised>> promises) {
			return Promise<TPromised>.Race(promises);
		}

		/// <summary>
		/// Returns a promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.
		/// </summary>
		/// <param name="promises">IEnumerable or array of promise objects.</param>
		/// <returns>A single promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.</returns>
		public static IPromise<TPromised> Race(params IPromise<TPromised>[] promises) {
			return Promise<TPromised>.Race(promises as IEnumerable<IPromise<TPromised>>);
		}

		/// <summary>
		/// Returns a promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.
		/// </summary>
		/// <param name="promises">IEnumerable or array of promise objects.</param>
		/// <returns>A single promise that resolves or rejects as soon as one promise, or a member of a collection of promises, is resolved or rejected.</returns>
		public static IPromise<TPromised> Race(IEnumerable<IPromise<TPromised>> promises) {
			IPromise<TPromised>[] promisesArray = promises.ToArray();

			// An empty race would never settle, so it is refused.
			if (promisesArray.Length == 0) {
				throw new ApplicationException("At least 1 input promise must be provided for Race");
			}

			Promise<TPromised> resultPromise = new Promise<TPromised>();

			promisesArray.Each((promise, index) => {

				// Returns Catch() method to handle the exception if any occurs.
				promise.Catch(ex => {
					// The first input to settle decides the outcome, success or failure. Later
					// ones find the result no longer pending and are ignored.
					if (resultPromise.CurState == PromiseState.PENDING) {
						// If root promise is still pending
						resultPromise.Reject(ex);
					}
				}).Done(result => {
					if (resultPromise.CurState == PromiseState.PENDING) {
						// A race can only resolve once, as soon as its first promise resolves.
						resultPromise.Resolve(result);
					}
				});
			});

			return resultPromise;

		}

		#endregion

		#region Static factory methods



		/// <summary>
		/// Returns a promise that is already resolved with the given value.
		/// </summary>
		/// <param name="promisedValue">The value to resolve on.</param>
		/// <returns>An IPromise that is resolved to  the given promised value.</returns>
		public static IPromise<TPromised> Resolved(TPromised promisedValue) {
			Promise<TPromised> promise = new Promise<TPromised>();
			// Handlers added to an already resolved promise run immediately when attached.
			promise.Resolve(promisedValue);

			return promise;
		}

		/// <summary>
		/// Returns a promise that is already rejected with the given exception.
		/// </summary>
		/// <param name="ex">The exception to reject the promise with.</param>
		/// <returns></returns>
		public static IPromise<TPromised> Rejected(Exception ex) {
			Promise<TPromised> promise = new Promise<TPromised>();
			// Creating a rejected promise also logs the error, as every Reject does.
			promise.Reject(ex);

			return promise;
		}

		#endregion
		
	}
	
	/// <summary>
	/// Contains a couple of extension methods on promie for promise chains.
	/// </summary>
	public static class PromiseExtensions {
		/// <summary>
		/// Assigns the object to an inner variable, useful for boiling down promises to a collection of variables and there relationships.
		/// </summary>
		/// <typeparam name="TAssignmentType">The type assume as when assigning on the variable.</typeparam>
		/// <returns>An IPromise that is resolved to the assignment type.</returns>
		public static IPromise<TAssignmentType> AssignAndReturnPromise<TAssignmentType>(object o, ref TAssignmentType assignmentObject) where TAssignmentType : class
		{
			// as yields null when o is not a TAssignmentType; the promise then resolves with null
			// rather than rejecting. The ref target is set before the promise is returned.
			assignmentObject = o as TAssignmentType;
			return Promise<TAssignmentType>.Resolved(assignmentObject);
		}

		/// <summary>
		/// Returns a null GameObject, useful for chains from buttons that want null to get passtrought.
		/// </summary>
		public static IPromise<UnityEngine.GameObject> ReturnResolved()
		{
			// Resolved with null, so Done handlers receive a null GameObject.
			return Promise<UnityEngine.GameObject>.Resolved(null);
		}
	}
}
