/*
 * Serves the editor page and a long-polling command feed over Nancy. Host code pushes command
 * objects through AddCommand into a shared, capped queue, which wakes every blocked /monitor
 * request. Each poll returns the queued commands whose id exceeds the client's "since" value, or
 * waits up to its timeout for new ones. /current returns the host's project snapshot stamped with
 * the last command id, so a client can start polling from there. PUT /notify forwards client JSON
 * to the host's ProcessClientFeedback callback, and either static callback may be left null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Nancy;
using BLSoft;
using GraphicEditor.Core.Models;
using System.Threading;
using Newtonsoft.Json;

namespace GraphicEditor.Core
{
	public class MasterModule : NancyModule
	{
        /// <summary>
        /// Shared by every module instance. Each entry is read through dynamic and must carry a
        /// numeric id; clients fetch entries with id above their "since" value.
        /// </summary>
        private static List<object> CommandQueue = new List<object>() ;
        /// <summary>
        /// Guards CommandQueue: AddCommand and RemoveCommands write under it, and ReadCommands
        /// reads under it.
        /// </summary>
        private static ReaderWriterLockSlim queueLock = new ReaderWriterLockSlim() ;

        /// <summary>
        /// Holds one event for each request currently blocked in GetCommands. It is guarded by
        /// waitLock, not queueLock.
        /// </summary>
        private static List<EventWaitHandle> waiting = new List<EventWaitHandle>() ;
        private static object waitLock = new object() ;
    
        public static Func<Object> GetCurrentProject { get; set; }
        public static Action<String,Object> ProcessClientFeedback { get; set; }
    
        /// <summary>
        /// Set by each new instance on the thread that serves its request; EditorModel reads the
        /// current request context through it, so a model may only be built inside a request.
        /// </summary>
        [ThreadStatic]
        public static MasterModule Current;
        
		public MasterModule ()
		{
            Current = this ;
            
			Get ["/"] = parameters => {
                EditorModel model = new EditorModel();
				return View ["editor", model];
			};
			Get ["/test"] = parameters => {
                EditorModel model = new EditorModel();
				return View ["editor", model];
			};
			Get ["/monitor"] = parameters => {
				// The query values stay dynamic here and are converted to long and int when passed
				// to GetCommands.
				dynamic since = Request.Query["since"] ;
				dynamic timeout = Request.Query["timeout"] ;
               return GetCommands(since, timeout);
			};
			Get ["/current"] = parameters => {
                ErrorLog.Log(ErrorLogType.Debug, "GET/current");
				// With no project callback set, only an object carrying the next command id is
				// returned.
				if (GetCurrentProject != null)
				{
					dynamic current = GetCurrentProject();

					// Assigning through dynamic means the project object must accept a since
					// member. The client then polls /monitor from that id.
					current.since = CoreAccess.GetLastCommandId() ; 
                
                    String json = Newtonsoft.Json.JsonConvert.SerializeObject(current, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings{ ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver() } );  

                    Response response = json;
                    response.ContentType = "application/json";

                    return response ;
                }
				else 
					return new { Id=CoreAccess.GetNextCommandId()} ;
			};
			Put ["/notify/{command}"] = parameters => {
				ErrorLog.Log(ErrorLogType.Debug, "PUT/notify");
                if (ProcessClientFeedback != null)
                {
                    var text = Request.Body.AsString();
                    // The body is parsed as generic JSON and passed on together with the {command}
                    // route segment.
                    dynamic feedback = Newtonsoft.Json.JsonConvert.DeserializeObject<Object>(text);
                    ProcessClientFeedback(parameters.command, feedback);
                }

				return new { } ;
			} ;
		}

        public static void AddCommand(Object command)
        {
            try
            {
                queueLock.EnterWriteLock() ;
                CommandQueue.Add(command) ;
                
                // Once the queue passes 50 entries it is cut back to the newest 20, so the 51st
                // add removes 31. A client whose since value lags behind the kept entries never
                // receives the dropped ones.
                if (CommandQueue.Count > 50)
                {
                    CommandQueue.RemoveRange(0, CommandQueue.Count - 20);
                }
            }
            finally
            {
                queueLock.ExitWriteLock() ;
            }
            
            // Waiters are signalled after the write lock is released, so woken pollers can take
            // the read lock at once. A failing Set is ignored, so the remaining waiters still get
            // signalled.
            lock (waitLock)
            {
                foreach(var waitHandle in waiting)
                {
                    try 
                    { 
                        waitHandle.Set(); 
                    }
                    catch(Exception)
                    {
                    }
                }
            }
            
        }

        public static void RemoveCommands(Object[] commands)
        {
            try
            {
                queueLock.EnterWriteLock() ;
                foreach(var command in commands)
                {
                    // Removal matches by the objects' equality, and entries not in the queue are
                    // skipped.
                    CommandQueue.Remove(command) ;
                }
            }
            finally
            {
                queueLock.ExitWriteLock() ;
            }
        }
        
        private Object ReadCommands(long since)
        {
            try
            {
                queueLock.EnterReadLock() ;
                // Returns a copy, so the caller can use the found items after the read lock is
                // released.
                return CommandQueue.Where(x => ((dynamic)x).id > since).ToArray();
            }
            finally
            {
                queueLock.ExitReadLock() ;
            }
        }
        
        private Object GetCommands(long since, int timeout)
        {
            try
            {
                dynamic result = ReadCommands(since) ;
                if (result.Length > 0)
                {
					// Commands stay queued (AddCommand caps the queue), so every client polling with
					// its own "since" receives them.
                    return result ;
                }
				else
				{
    	            // The event is registered before waiting so that AddCommand can signal this
    	            // request. The finally block removes it whether the wait was woken, timed out
    	            // or failed.
    	            using (ManualResetEvent waitHandle = new ManualResetEvent(false))
    	            {
    					lock (waitLock)
    						waiting.Add(waitHandle);
    		            try
    		            {
    		                // timeout is in milliseconds. On expiry, control falls through to the
    		                // empty result.
    		                if (waitHandle.WaitOne(timeout))
    		                {
    		                    return ReadCommands(since) ;
    		                }
    		            }
    					finally
    					{
    						lock (waitLock)
    							waiting.Remove(waitHandle);
    					}
    	            }
				}
                
                return new {} ;
            }
            catch(Exception)
            {
                // Any failure, including a since or id value that cannot be compared, yields the
                // same empty object as a timeout.
                return new {};
            }
            
        }
	}
}
