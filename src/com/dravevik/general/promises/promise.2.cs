/*
 * Implements a non-generic promise, a one-shot state that starts pending and settles once, to
 * resolved or rejected. Handlers added with Done or Catch while pending are stored, invoked on
 * settlement, then dropped. Handlers added afterwards run at once or are ignored, depending on the
 * state. Then builds a new promise that follows whatever promise a callback returns, and All, Race
 * and Sequence combine several promises on top of Then, Done and Catch. No step is deferred:
 * handlers run inside the call to Resolve, Reject, Done or Catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.dravevik.general.promises
{
    public class Promise : IPromise, IPendingPromise
    {
        public Promise()
        {
            CurState = PromiseState.PENDING;
        }

        /// <summary>
        /// The resolver is called immediately with this promise's Resolve and Reject, and an
        /// exception it throws rejects the promise.
        /// </summary>
        public Promise(Action<Action, Action<Exception>> resolver)
        {
            CurState = PromiseState.PENDING;
            
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception ex)
            {
                Reject(ex);
            }
        }

        /// <summary>
        /// Dropping the lists after settlement releases the captured handlers, and later Done or
        /// Catch calls take the settled branch instead.
        /// </summary>
        private void ClearHandlers()
        {
            _errorHandlers = null;
            _completedHandlers = null;
        }

        public void Reject(Exception ex)
        {
            // Settling a second time throws, so a promise reaches a final state exactly once.
            if (CurState != PromiseState.PENDING)
            {
                throw new ApplicationException("Attempt to reject a promise that is already in state: " + CurState +
                                               ", a promise can only be rejected when it is still in state: " +
                                               PromiseState.PENDING);
            }

            _rejectionException = ex;
            // The state is set before the handlers run, so a handler that adds more handlers to
            // this promise has them invoked immediately.
            CurState = PromiseState.REJECTED;

            if (_errorHandlers != null)
            {
                _errorHandlers.Each(handler => { handler(_rejectionException); });
            }

            ClearHandlers();
        }

        public void Resolve()
        {
            if (CurState != PromiseState.PENDING)
            {
                throw new ApplicationException("Attempt to resolve a promise that is already in state: " + CurState +
                                               ", a promise can only be resolved when it is still in state: " +
                                               PromiseState.PENDING);
            }

            CurState = PromiseState.RESOLVED;

            if (_completedHandlers != null)
            {
                _completedHandlers.Each(handler => { handler(); });
            }

            ClearHandlers();
        }

        public IPromise Catch(Action<Exception> onError)
        {
            switch (CurState)
            {
                case PromiseState.PENDING:
                    if (_errorHandlers == null)
                        _errorHandlers = new List<Action<Exception>>();

                    _errorHandlers.Add(onError);
                    break;

                case PromiseState.REJECTED:
                    onError(_rejectionException);
                    break;

                // A resolved promise never calls error handlers, so onError is discarded.
                case PromiseState.RESOLVED:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return this;
        }

        public IPromise Done(Action onCompleted)
        {
            switch (CurState)
            {
                case PromiseState.PENDING:
                    if (_completedHandlers == null)
                        _completedHandlers = new List<Action>();

                    _completedHandlers.Add(onCompleted);
                    break;

                case PromiseState.RESOLVED:
                    onCompleted();
                    break;

                case PromiseState.REJECTED:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return this;
        }

        /// <summary>
        /// The result is rejected if this promise rejects. If this resolves, chain runs and the
        /// result settles the same way as the promise that chain returns. An exception thrown by
        /// chain rejects the result, but only while the result is still pending.
        /// </summary>
        public IPromise Then(Func<IPromise> chain)
        {
            var resultPromise = new Promise();

            Catch(resultPromise.Reject);

            Done(() =>
            {
                try
                {
                    var nextPromise = chain.Invoke();

                    nextPromise.Catch(resultPromise.Reject);
                    nextPromise.Done(resultPromise.Resolve);
                }
                catch (Exception ex) when (resultPromise.CurState == PromiseState.PENDING)
                {
                    resultPromise.Reject(ex);
                }
            });

            return resultPromise;
        }

        public IPromise ThenDo(Action action)
        {
            return Then(() =>
            {
                action();

                // Done callbacks run only after this promise has resolved, so returning this makes
                // the result resolve right after action, unless action throws.
                return this;
            });
        }

        public IPromise ThenAll(params IPromise[] promises)
        {
            return ThenAll((IEnumerable<IPromise>) promises);
        }

        public IPromise ThenAll(IEnumerable<IPromise> promises)
        {
            return All(promises);
        }

        public static IPromise All(params IPromise[] promises)
        {
            return All((IEnumerable<IPromise>) promises);
        }

        public static IPromise All(IEnumerable<IPromise> promises)
        {
            // The input is materialized once, so the count and the handler registration see the
            // same promises.
            var all = promises.ToArray();

            if (all.Length == 0)
                return Resolved();

            // A shared countdown: with three inputs, the result resolves on the third Done. An
            // input that is already resolved decrements the count during registration.
            var remainingCount = all.Length;
            var resultPromise = new Promise();

            all.Each((promise, i) =>
            {
                promise.Catch(ex =>
                    {
                        // The first rejection rejects the result; later rejections find it settled
                        // and are ignored.
                        if (resultPromise.CurState == PromiseState.PENDING)
                            resultPromise.Reject(ex);
                    })
                    .Done(() =>
                    {
                        if (--remainingCount <= 0)
                            resultPromise.Resolve();
                    });
            });

            return resultPromise;
        }

        public IPromise ThenRace(params IPromise[] promises)
        {
            return ThenRace((IEnumerable<IPromise>) promises);
        }

        public IPromise ThenRace(IEnumerable<IPromise> promises)
        {
            return Race(promises);
        }

        public static IPromise Race(params IPromise[] promises)
        {
            return Race((IEnumerable<IPromise>) promises);
        }

        public static IPromise Race(IEnumerable<IPromise> promises)
        {
            var all = promises.ToArray();

            // An empty race has no promise that could settle it, so it is refused.
            if (all.Length == 0)
                throw new ApplicationException("At least 1 input promise must be provided for Race");

            var resultPromise = new Promise();

            all.Each((promise, i) =>
            {
                promise.Catch(ex =>
                    {
                        if (resultPromise.CurState == PromiseState.PENDING)
                            resultPromise.Reject(ex);
                    })
                    .Done(() =>
                    {
                        // Whichever input settles first decides the result, and the state check
                        // drops the rest.
                        if (resultPromise.CurState == PromiseState.PENDING)
                            resultPromise.Resolve();
                    });
            });

            return resultPromise;
        }

        public IPromise ThenSequence(params Func<IPromise>[] fns)
        {
            return ThenSequence((IEnumerable<Func<IPromise>>) fns);
        }

        public IPromise ThenSequence(IEnumerable<Func<IPromise>> fns)
        {
            // fns is enumerated only when this promise resolves.
            return Then(() => Promise.Sequence(fns));
        }

        public static IPromise Sequence(params Func<IPromise>[] fns)
        {
            return Sequence((IEnumerable<Func<IPromise>>) fns);
        }

        public static IPromise Sequence(IEnumerable<Func<IPromise>> fns)
        {
            // Starting from a resolved promise, each function is called only after the previous
            // promise resolves. A rejection passes down the chain and skips the remaining
            // functions, and an empty sequence yields a resolved promise.
            return fns.Aggregate(Resolved(), (prevPromise, fn) => prevPromise.Then(fn));
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        private Exception _rejectionException;

        private List<Action<Exception>> _errorHandlers;
        private List<Action> _completedHandlers;

        /// <summary>
        /// This is private, but it can still be read on other Promise instances such as
        /// resultPromise, which the combinators use to avoid settling a promise twice.
        /// </summary>
        private PromiseState CurState { get; set; }
    }
}
