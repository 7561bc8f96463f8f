/*
 * Keeps a database record of each integration event and its lifecycle logs alongside broker
 * publishing, and reads those logs to drive resends and statistics. Outgoing events are stored and
 * then published by AddAsync, one record per queue named on the event type's attribute, and
 * RetryAsync republishes records that still hold only their Sent log. For incoming messages, Get
 * finds or creates the record, ProcessBeforeAsync reports whether a Received log already exists,
 * ReceivedAsync adds one, and SendAcknowledgeAsync answers with the event id.
 * AcknowledgeRecievedAsync records that answer on the sending side, and StatisticsAsync summarises
 * the same logs for a time window. All state lives in the shared IDbContext, which every method
 * saves through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using SharedKernel.Attributes;
using SharedKernel.Broker.Enums;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Common.Extenstions;
using SharedKernel.Common.Interfaces;
using SharedKernel.Common.Objects;
using SharedKernel.Data.Interfaces;
using SharedKernel.Broker.Models;
using SharedKernel.Broker.Settings;
using SharedKernel.Data.Models;

namespace SharedKernel.Broker.Services;

public class EventManagerService : IEventManagerService
{
    private readonly IDbContext _dbContext;
    private readonly IMessageManagerProducer _messageProducer;
    private readonly BrokerSetting _brokerSetting;
    private readonly IContextHttpClient _contextHttpClient;

    public EventManagerService(IDbContext dbContext, IMessageManagerProducer messageProducer, IOptions<BrokerSetting> brokerSetting, IContextHttpClient contextHttpClient)
    {
        _dbContext = dbContext;
        _messageProducer = messageProducer;
        // The options are read once here; Queue names the acknowledgement routing key and heads
        // the statistics text, and the two Statistics settings switch StatisticsAsync on or off.
        _brokerSetting = brokerSetting.Value;
        _contextHttpClient = contextHttpClient;
    }


    /// <summary>
    /// The attribute is read from the runtime type with inheritance off, while routing keys use the
    /// name of the compile-time type T.
    /// </summary>
    public async Task AddAsync<T>(T TModel) where T : IntegratedEventBase
    {
        var attribute = (IntegratedEventQueueAttribute)TModel.GetType().GetCustomAttributes(typeof(IntegratedEventQueueAttribute), false)
            .FirstOrDefault();

        foreach (var integratedQueue in attribute.IntegratedQueues)
        {
            // The new IntegratedEvent supplies a fresh Id, which is stamped on the model before it
            // is serialized, so each queue receives a copy carrying its own id. For example, Queue
            // "orders", type OrderCreated and integrated queue "billing" give the acknowledgement
            // key "orders-ordercreated-ack" and the routing key "billing-ordercreated".
            var integratedEvent = new IntegratedEvent();
            TModel.SetAcknowledgeRoutingKey(_brokerSetting.Queue + "-" + typeof(T).Name.ToLower() + "-ack");
            TModel.SetId(integratedEvent.Id);

            var routingKey = integratedQueue + "-" + typeof(T).Name.ToLower();
            integratedEvent.RoutingKey = routingKey;
            integratedEvent.Message = TModel.Serilize(true);

            integratedEvent.IntegratedEventLogs = new List<IntegratedEventLog>
            {
                new()
                {
                    IntegratedEventLogType= IntegratedEventLogType.Sent
                }
            };

            // The record and its Sent log are saved before publishing. If the publish then throws,
            // the stored event still has a single Sent log, so RetryAsync will pick it up.
            _dbContext.Set<IntegratedEvent>().Add(integratedEvent);
            await  _dbContext.SaveAsync();

            _messageProducer.PublishString(routingKey, integratedEvent.Message);
        }
       
    }

    public async Task<IntegratedEvent> Get(string routingKey, string message)
    {
        // The message is deserialized as the base type only to read its id. The logs are included
        // because ProcessBeforeAsync and ReceivedAsync read and extend that collection.
        var publishDto = message.Deserialize<IntegratedEventBase>();
        var integratedEvent = _dbContext.Set<IntegratedEvent>().Where(a => a.Id == publishDto.GetId())
            .Include(a=>a.IntegratedEventLogs)
            .FirstOrDefault();

        if (integratedEvent==null)
        {
            // An unknown id creates a record from the incoming routing key and raw message, with
            // no logs yet.
            integratedEvent = new IntegratedEvent { Id = publishDto.GetId(), Message = message, RoutingKey = routingKey };

            _dbContext.Set<IntegratedEvent>().Add(integratedEvent);
            await _dbContext.SaveAsync();
        }
       
       return integratedEvent;
    }


    public async Task ReceivedAsync(IntegratedEvent integratedEvent)
    {

        // Adds to the tracked entity's collection, so the record passed in must come from a
        // context query that loaded its logs, as Get does.
        integratedEvent.IntegratedEventLogs.Add(new IntegratedEventLog
            {
                IntegratedEventLogType= IntegratedEventLogType.Received,

            }
            );


        await _dbContext.SaveAsync();
    }

    public async Task SendAcknowledgeAsync(IntegratedEvent integratedEvent, string acknowledgeRoutingKey)
    {

        integratedEvent.IntegratedEventLogs.Add(new IntegratedEventLog
        {
            IntegratedEventLogType = IntegratedEventLogType.AcknowledgeSent,
        });

        // The AcknowledgeSent log is stored before publishing. The acknowledgement carries only
        // the event id, which the sender resolves in AcknowledgeRecievedAsync.
        await _dbContext.SaveAsync();

        var acknowledgeDto = new EventAcknowledgeDto();
        acknowledgeDto.SetId(integratedEvent.Id);

        _messageProducer.Publish(acknowledgeRoutingKey, acknowledgeDto);

    }

    public async Task RetryAsync()
    {
        // This selects events that have exactly one log across the four lifecycle types, and
        // that log is Sent. DuplicateReceived logs are not counted. A sent event with only its
        // Sent log is resent; an event this service received, or an acknowledgement for an
        // unknown id, is not. After one retry the event has two Sent logs, so it is never
        // selected again.
        var integratedEventList = await _dbContext.Set<IntegratedEvent>()
            .Where(a => a.IntegratedEventLogs
                .Where(a =>
                a.IntegratedEventLogType == IntegratedEventLogType.Sent ||
                a.IntegratedEventLogType == IntegratedEventLogType.AcknowledgeReceived ||
                a.IntegratedEventLogType == IntegratedEventLogType.Received ||
                a.IntegratedEventLogType == IntegratedEventLogType.AcknowledgeSent)
                .Count() == 1)
            .Where(a => a.IntegratedEventLogs.Any(a => a.IntegratedEventLogType == IntegratedEventLogType.Sent)).ToListAsync();
                
        
        if(!integratedEventList.Any())
           return;   

        foreach (var integratedEvent in integratedEventList)
        {
            // The log is added through its own set with the foreign key, because the retry query
            // did not load the logs collection. Saving inside the loop stores each event's extra
            // Sent log before its publish, even if a later publish fails.
            _dbContext.Set<IntegratedEventLog>().Add(new IntegratedEventLog
            {
                IntegratedEventId = integratedEvent.Id,
                IntegratedEventLogType= IntegratedEventLogType.Sent
            });

            await _dbContext.SaveAsync();

            _messageProducer.PublishString(integratedEvent.RoutingKey, integratedEvent.Message);

        }

    }

    public async Task AcknowledgeRecievedAsync(string id)
    {
        var integratedEvent = await _dbContext.Set<IntegratedEvent>().Where(a=>a.Id==id).FirstOrDefaultAsync();

        // An acknowledgement for an id with no record creates a record holding only the
        // AcknowledgeReceived log, without routing key or message.
        if (integratedEvent == null)
        {
            _dbContext.Set<IntegratedEvent>().Add(new IntegratedEvent
            {
                Id= id,
               IntegratedEventLogs=new List<IntegratedEventLog> { new IntegratedEventLog
               {
                   IntegratedEventLogType= IntegratedEventLogType.AcknowledgeReceived
               } }
            });

            
        }
        else
        {
            integratedEvent.IntegratedEventLogs.Add(new IntegratedEventLog
            {
                IntegratedEventLogType = IntegratedEventLogType.AcknowledgeReceived,
            });

        }

        await _dbContext.SaveAsync();


    }


    public async Task StatisticsAsync()
    {

        // Statistics are disabled when the interval is zero or there is no webhook URL.
        if (_brokerSetting.StatisticsIntervalMinutes == 0 || String.IsNullOrEmpty(_brokerSetting.StatisticsWebhookUrl))
            return;

        var to = DateTimeExtention.UtcNow();
        // The window covers the last StatisticsIntervalMinutes up to now, inclusive at both ends,
        // and is matched on the event's CreatedOn, not on log times. With an interval of 60,
        // events created in the past hour are read.
        var from = to.AddMinutes(-1 * _brokerSetting.StatisticsIntervalMinutes);

        var integratedEventListQueryable = _dbContext.Set<IntegratedEvent>()
                                        .Where(a => a.CreatedOn >= from && a.CreatedOn <= to);


       // The projection loads only ids, routing keys and log types in one query, instead of whole
       // entities.
       var integratedEventListLog = await integratedEventListQueryable.Select(a => new { a.Id, a.RoutingKey, logs = a.IntegratedEventLogs.Select(w => new
       {
           w.IntegratedEventLogType
       })
            .ToList()}).ToListAsync();



        if (integratedEventListLog.Any())
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append($"Queue : {_brokerSetting.Queue}");
            stringBuilder.Append("\n");

            var sentCount = 0;
            var receivedCount = 0;

            // Each event is judged on its own. A send counts as successful only with exactly one
            // Sent and exactly one AcknowledgeReceived log, and a receive only with exactly one
            // Received and exactly one AcknowledgeSent log. Any other non-zero mix adds an
            // explanatory line. For example, logs Sent, Sent, AcknowledgeReceived give "SentCount
            // is more than 1", and Sent alone gives the "not 1" line.
            foreach (var item in integratedEventListLog)
            {
                var sent = item.logs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.Sent).Count();
                var ackReceived = item.logs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.AcknowledgeReceived).Count();
                var received = item.logs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.Received).Count();
                var ackSent = item.logs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.AcknowledgeSent).Count();
                var duplicateReceived = item.logs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.DuplicateReceived).Count();

                if (sent != 0)
                {
                    if (sent == 1)
                    {
                        if (ackReceived == 1)
                            sentCount++;
                        else
                        {
                            stringBuilder.Append($"Id : {item.Id} - SentCount is 1 and AcknowledgeReceivedCount is not 1");
                            stringBuilder.Append("\n");
                        }
                    }
                    else
                    {
                        stringBuilder.Append($"Id : {item.Id} - SentCount is more than 1");
                        stringBuilder.Append("\n");
                    }

                }

                if (received != 0)
                {

                    if (received == 1)
                    {
                        if (ackSent == 1)
                            receivedCount++;
                        else
                        {
                            stringBuilder.Append($"Id : {item.Id} - ReceivedCount is 1 and AcknowledgeSentCount is not 1");
                            stringBuilder.Append("\n");
                        }
                    }

                    else
                    {
                        stringBuilder.Append($"Id : {item.Id} - ReceivedCount is more than 1");
                        stringBuilder.Append("\n");
                    }

                }

                // Any DuplicateReceived log adds a line, whatever the counts above show.
                if (duplicateReceived != 0)
                {
                    stringBuilder.Append($"Id : {item.Id} - There is an DuplicateReceived");
                    stringBuilder.Append("\n");


                }

            }

            stringBuilder.Append($"Successfull Sent : {sentCount}");
            stringBuilder.Append("\n");


            stringBuilder.Append($"Successfull Receive : {receivedCount}");
            stringBuilder.Append("\n");

            // The webhook is posted only when the window holds at least one event, so an empty
            // window sends nothing.
            await _contextHttpClient.Post(_brokerSetting.StatisticsWebhookUrl, new BrokerStatisticsInfo { Log = stringBuilder.ToString() });

        }



    }

    public async Task<bool> ProcessBeforeAsync(IntegratedEvent integratedEvent)
    {

        // Any earlier Received log marks the message as a repeat.
        var received = integratedEvent.IntegratedEventLogs.Where(a => a.IntegratedEventLogType == IntegratedEventLogType.Received).FirstOrDefault();


        // A first delivery returns false without saving anything, leaving the caller to record it
        // through ReceivedAsync.
        if (received == null)
            return false;

        // A repeat is logged as DuplicateReceived, not as Received, so the Received count stays at
        // one. RetryAsync ignores this log type, and it shows up in the statistics.
        integratedEvent.IntegratedEventLogs.Add(new IntegratedEventLog
        {
            IntegratedEventLogType = IntegratedEventLogType.DuplicateReceived,

        }
        );

        await _dbContext.SaveAsync();

        return true;
    }
}
