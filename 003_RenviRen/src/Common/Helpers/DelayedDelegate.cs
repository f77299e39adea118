using System;

namespace Common.Helpers
{
	/// <summary>
	/// Represents a delegate with a target time or condition, along with a
	/// set of arguments
	/// </summary>
	public class DelayedDelegate
	{
		private bool completed;					//flags as to whether the delegate has
												//fired
        public object obj;

		private Delegate callSite;				//what to call after the time or condition
		private Delegate condition;				//what condition must the thing meet?  This 
												//is used for pushing tracks reserved to 
												//occupied.

		private DateTime callTime;				//when does the request expire?
		private object[] args;					//args for both condition and callSite
		private object[] conditionArgs;
		private DelayedDelegateType delayType;

		public enum DelayedDelegateType { Time, Condition };

		public DelayedDelegate(Delegate callSite, object[] args, DateTime callTime)
		{
			this.callTime = callTime;
			this.callSite = callSite;
			this.args = args;
			this.delayType = DelayedDelegateType.Time;
		}

        /// <summary>
        /// Used for switch actions, so obj must be a Switch or this constructor throws. If a
        /// delegate for the coupled switch is already queued, both take the later of the two call
        /// times. For example, 10:00:05 and 10:00:08 both become 10:00:08.
        /// </summary>
        public DelayedDelegate(Delegate callSite, object[] args, DateTime callTime, object obj)
        {
            this.callSite = callSite;
            this.args = args;
            this.obj = obj;

            RenviRen.Switch sw = obj as RenviRen.Switch;
            bool found = false;

            if (sw.CoupledWith != null)
            {
                //find the coupled switch
                for (int i = 0; i < RenviRen.Switch.simulation.delayedDelegates.Count; i++)
                {
                    DelayedDelegate del = (DelayedDelegate)RenviRen.Switch.simulation.delayedDelegates[i];
                    if (del.obj != null)
                    {
                        RenviRen.Switch aSw = del.obj as RenviRen.Switch;
                        if (aSw == sw.CoupledWith)
                        {
                            //use the maximum time of the two
                            this.callTime = new DateTime(Math.Max(callTime.Ticks, del.callTime.Ticks));
                            del.callTime = this.callTime;

                            found = true;
                            break;
                        }
                    }
                }

                //if we didn't find anything, just set it as the callTime
                if (!found)
                {
                    this.callTime = callTime;
                }
            }
            else
            {
                this.callTime = callTime;
            }
            this.delayType = DelayedDelegateType.Time;
        }

		public DelayedDelegate(Delegate callSite, object[] args, Delegate condition, 
			object[] conditionArgs)
		{
			this.callSite = callSite;
			this.condition = condition;
			this.args = args;
			this.conditionArgs = conditionArgs;
			// A condition delegate has no call time; MaxValue is later than any real time.
			this.callTime = DateTime.MaxValue;
			this.delayType = DelayedDelegateType.Condition;
		}

		/// <summary>
		/// Runs at most once. completed is set only after a successful invoke, so an exception
		/// leaves it callable again. After a switch action, it also fires the coupled switch's
		/// queued delegate. That delegate finds this one already completed, which ends the chain.
		/// </summary>
		public void Call()
		{
			if (!completed)
			{
				this.callSite.DynamicInvoke(args);
				completed = true;

                if (obj != null)
                {
                    RenviRen.Switch sw = obj as RenviRen.Switch;
                    if (sw.CoupledWith != null)
                    {
                        //find the coupled switch

                        for (int i = 0; i < RenviRen.Switch.simulation.delayedDelegates.Count; i++)
                        {
                            DelayedDelegate del = (DelayedDelegate)RenviRen.Switch.simulation.delayedDelegates[i];
                            if (del.obj != null)
                            {
                                RenviRen.Switch aSw = del.obj as RenviRen.Switch;
                                if (aSw == sw.CoupledWith)
                                {
                                    del.Call();
                                    break;
                                }
                            }
                        }
                    }
                }
			}
		}

		public DelayedDelegateType DelayType
		{
			get
			{
				return this.delayType;
			}
		}

		public DateTime CallTime
		{
			get
			{
				return this.callTime;
			}
			set { this.callTime = value; }
		}

		public bool ConditionsMet
		{
			get
			{
				// The condition must return bool. It is set only by the condition constructor, so
				// it is null for timed delegates.
				return (bool) condition.DynamicInvoke(conditionArgs);
			}
		}
	}
}
