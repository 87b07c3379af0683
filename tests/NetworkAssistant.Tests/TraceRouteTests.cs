/*
 * Drives TraceRoute against loopback through its events, collecting OnEcho and OnMessage text in
 * blocking queues so the tests can wait on worker threads. One test covers a continuous ping that
 * is ended and restarted from its own echo handler. Another covers a route trace cut short by a
 * TTL limit and then completed. A third covers sends that throw, which must reach OnException and
 * leave no history and no stuck flag.
 */
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using MelvoDor.NetworkAssistant.NetHelper;
using Xunit;

namespace NetworkAssistant.Tests
{
    public class TraceRouteTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Blocks for up to Wait for the next item, and fails the test instead of hanging if none
        /// arrives.
        /// </summary>
        private static string Take(BlockingCollection<string> items)
        {
            string item;
            Assert.True(items.TryTake(out item, Wait), "nothing arrived in time");
            return item;
        }

        [Fact]
        public void ContinuousPingEchoesUntilEnded()
        {
            var trace = new TraceRoute { PingDelay = 10 };
            var echoes = new BlockingCollection<string>();
            var messages = new BlockingCollection<string>();
            int echoed = 0;
            trace.OnEcho += (reply, echo) =>
            {
                echoes.Add(echo);
                if (++echoed == 2)
                {
                    // Ended and started again before the worker checks its flag, as the scan
                    // window's pool does from its echo handler.
                    trace.EndAsyncComplexPing();
                    trace.AsyncComplexPing("localhost");
                }
            };
            trace.OnMessage += messages.Add;

            trace.AsyncComplexPing("127.0.0.1");
            // Echoes and messages are separate queues, so only the order within each queue is
            // checked: start, finish and restart for the messages.
            string echo1 = Take(echoes);
            string echo2 = Take(echoes);
            string start = Take(messages);
            Assert.Contains("完成 Ping", Take(messages));
            Assert.Contains("目标主机 - localhost", Take(messages));
            // The echo counter starts again at 1 for the restarted session.
            Assert.StartsWith("1  ", Take(echoes));
            trace.EndAsyncComplexPing();
            string finish = Take(messages);

            // Each echo line begins with its sequence number and the replying address, for example
            // 2 and then 127.0.0.1.
            Assert.StartsWith("1  127.0.0.1  ", echo1);
            Assert.StartsWith("2  127.0.0.1  ", echo2);
            Assert.Contains("time = ", echo1);
            Assert.Contains("开始 Ping", start);
            Assert.Contains("目标主机 - 127.0.0.1", start);
            Assert.Contains("完成 Ping", finish);
            Assert.False(trace.PingFlag);
            Assert.Equal(IPStatus.Success, trace.PingInfoList[0].Reply.Status);
        }

        [Fact]
        public void RouteTraceStopsAtTtlLimitThenReachesTarget()
        {
            var trace = new TraceRoute { PingDelay = 0 };
            var echoes = new BlockingCollection<string>();
            var messages = new BlockingCollection<string>();
            trace.OnEcho += (reply, echo) => echoes.Add(echo);
            trace.OnMessage += messages.Add;

            trace.AsyncGetTraceRoute("127.0.0.1", 0);
            Take(messages);
            // A limit of 0 ends the trace with the limit message as its first echo.
            Assert.Contains("已达到设定的最大TTL值", Take(echoes));
            Assert.Contains("完成路由追踪", Take(messages));
            Assert.False(trace.TraceRouteFlag);

            // The limit cleared the flag, so the next trace starts.
            trace.AsyncGetTraceRoute("127.0.0.1", 32);
            Assert.Contains("开始路由追踪", Take(messages));
            // Loopback answers at TTL 1, so the trace finishes after a single hop, which
            // Assert.Empty confirms.
            string hop = Take(echoes);
            Assert.Contains("完成路由追踪", Take(messages));
            Assert.StartsWith("Ttl=1  ", hop);
            Assert.EndsWith("ms - 127.0.0.1", hop);
            Assert.Empty(echoes);
            Assert.False(trace.TraceRouteFlag);
        }

        [Fact]
        public void FailedSendReachesOnExceptionAndKeepsNoHistory()
        {
            // A negative timeout, as a user may type it, makes the send itself throw.
            var trace = new TraceRoute { PingDelay = 0, PingTimeout = -1 };
            var raised = new BlockingCollection<Exception>();
            var messages = new BlockingCollection<string>();
            bool echoed = false;
            trace.OnException += raised.Add;
            trace.OnEcho += (reply, echo) => echoed = true;
            trace.OnMessage += messages.Add;

            trace.ComplexPing("127.0.0.1", 32);
            // TryTake without a wait passes only because ComplexPing raises OnException on the
            // calling thread before it returns.
            Assert.True(raised.TryTake(out _));
            // A TTL of 0 typed in the TTL box fails the same way, not out of the worker.
            trace.PingTimeout = 2000;
            trace.ComplexPing("127.0.0.1", 0);
            Assert.True(raised.TryTake(out _));

            // A trace whose send throws ends, and the next one starts.
            trace.PingTimeout = -1;
            trace.AsyncGetTraceRoute("127.0.0.1", 32);
            Take(messages);
            // Here the send fails on the worker thread, so the test waits for the exception.
            Assert.True(raised.TryTake(out _, Wait));
            Assert.Contains("完成路由追踪", Take(messages));
            Assert.False(trace.TraceRouteFlag);
            // This trace still uses the failing timeout; the exception it raises stays in the
            // queue and is not checked.
            trace.AsyncGetTraceRoute("127.0.0.1", 32);
            Assert.Contains("开始路由追踪", Take(messages));
            Assert.Contains("完成路由追踪", Take(messages));

            // Failed sends raise no echo and record nothing, neither in PingInfoList nor as
            // LastPingReply.
            Assert.False(echoed);
            Assert.Empty(trace.PingInfoList);
            Assert.Null(trace.LastPingReply);
        }
    }
}
