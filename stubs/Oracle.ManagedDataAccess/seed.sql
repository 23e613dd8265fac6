-- Stand-in seed: one database with two instances, a few minutes of activity up to the moment the
-- file is created, a few statements, an executing monitored statement and a blocked session.
insert into "v$database" values ('ORCL', 1592457239, 'ORCL_PRIMARY');
insert into "gv$instance" values (1, 1, 'orcl1'), (2, 2, 'orcl2');
insert into dual values ('X');

create temp table stat (n, name, value);
insert into stat values
  (1, 'execute count', 4200000), (2, 'parse count (hard)', 21000), (3, 'parse count (total)', 1900000),
  (4, 'physical read total IO requests', 730000), (5, 'physical read total bytes', 52428800000),
  (6, 'physical write total IO requests', 310000), (7, 'physical write total bytes', 10485760000),
  (8, 'redo size', 3145728000), (9, 'session logical reads', 98000000), (10, 'user commits', 520000),
  (11, 'cell physical IO interconnect bytes returned by smart scan', 0), (12, 'cell physical IO bytes saved by storage index', 0),
  (13, 'cell flash cache read hits', 0), (14, 'gc cr blocks served', 81000), (15, 'gc current blocks served', 64000),
  (16, 'gc cr blocks received', 79000), (17, 'gc current blocks received', 66000), (18, 'gcs messages sent', 410000),
  (19, 'ges messages sent', 92000);
insert into "gv$statname" select i.inst_id, s.n, s.name from "gv$instance" i, stat s;
insert into "gv$sysstat" select i.inst_id, s.n, s.value * i.inst_id from "gv$instance" i, stat s;
drop table stat;
insert into "gv$osstat" select i.inst_id, o.column1, o.column2 from "gv$instance" i, (values ('IDLE_TIME', 880000000),
  ('USER_TIME', 61000000), ('SYS_TIME', 12000000), ('IOWAIT_TIME', 9000000), ('BUSY_TIME', 73000000),
  ('NICE_TIME', 40000), ('NUM_CPU_CORES', 8)) o;
insert into "gv$dlm_misc" select inst_id, 'gcs msgs received', 400000 from "gv$instance"
  union all select inst_id, 'ges msgs received', 90000 from "gv$instance";

-- One ASH sample a second for each active session over the last three minutes; sample_time is a
-- TIMESTAMP with milliseconds, and each instance samples at a fraction of the second of its own.
with recursive n(k) as (select 1 union all select k + 1 from n where k < 180),
s(inst_id, sid, serial, sql_id, plan, operation, opname, event, wait_class) as (values
  (1, 101, 4021, '7h35uxf5uhmm1', 1234567, 'TABLE ACCESS', 'SELECT', 'db file sequential read', 'User I/O'),
  (1, 102, 877, '3gm2r0abcv1sd', 765432, 'HASH JOIN', 'SELECT', null, null),
  (2, 201, 51, '9babjv8yq8ru3', 3141592, 'UPDATE', 'UPDATE', 'enq: TX - row lock contention', 'Application'),
  (2, 202, 77, 'fz6r1bbzy5x2q', 2718281, 'INDEX RANGE SCAN', 'INSERT', 'log file sync', 'Commit'))
insert into "gv$active_session_history" (inst_id, sample_id, sample_time, is_awr_sample, session_id, "session_serial#",
  session_type, user_id, sql_id, sql_plan_hash_value, sql_plan_operation, sql_opname, event, wait_class, session_state,
  program, module, machine)
select s.inst_id, 50000 + n.k, strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime', (n.k - 181) || ' seconds') || '.' || s.inst_id || '25', 'N', s.sid,
  s.serial, 'FOREGROUND', 105, s.sql_id, s.plan, s.operation, s.opname, s.event, s.wait_class,
  case when s.event is null then 'ON CPU' else 'WAITING' end, 'JDBC Thin Client', 'orders-service', 'app01'
from n, s;

insert into "gv$sql" values
  (1, '7h35uxf5uhmm1', 'select * from orders where customer_id = :1', 'select * from orders where customer_id = :1',
   1234567, '2026-12-01/08:00:00', 1200, 48000, 3600000, 9500000, 2400, 1200),
  (1, '3gm2r0abcv1sd', 'select o.region, sum(l.amount) from orders o join order_lines l on l.order_id = o.id group by o.region',
   'select o.region, sum(l.amount) from orders o join order_lines l on l.order_id = o.id group by o.region',
   765432, '2026-12-01/09:30:00', 4, 9600000, 180000000, 240000000, 350000, 48),
  (2, '9babjv8yq8ru3', 'update accounts set balance = balance - :1 where id = :2',
   'update accounts set balance = balance - :1 where id = :2', 3141592, '2026-12-01/08:05:00', 52000, 260000, 5200000,
   88000000, 100, 52000);
insert into "gv$sqlstats" select inst_id, sql_id, sql_text, sql_fulltext, executions, elapsed_time from "gv$sql";

insert into "gv$sql_monitor" values
  (1, 'EXECUTING', 'SALES', 'reporting', 102, 877, '3gm2r0abcv1sd',
   'select o.region, sum(l.amount) from orders o join order_lines l on l.order_id = o.id group by o.region',
   4000000, 3000000, 200000, 100000, 600000, 5242880, null),
  (1, 'EXECUTING', 'SALES', 'reporting', 140, 3301, '3gm2r0abcv1sd',
   'select o.region, sum(l.amount) from orders o join order_lines l on l.order_id = o.id group by o.region',
   2000000, 1000000, 0, 0, 1000000, 10485760, 1),
  (2, 'DONE', 'APP', 'orders-service', 201, 51, '9babjv8yq8ru3', 'update accounts set balance = balance - :1 where id = :2',
   1500000, 100000, 0, 0, 0, 0, null);

insert into "gv$session_blockers" values (2, 201, 51, 17, 0, 'enq: TX - row lock contention', 2, 230, 913);

-- The workload repository: one statement no longer in the cursor cache, two snapshots.
insert into dba_hist_snapshot values (100, 1, '2026-12-01 08:00:00', '2026-12-01 09:00:00'),
  (101, 1, '2026-12-01 09:00:00', '2026-12-01 10:00:00');
insert into dba_hist_sqltext values (1592457239, '4ztz048yfq32s', 'delete from audit_log where created < sysdate - 90'),
  (1592457239, '7h35uxf5uhmm1', 'select * from orders where customer_id = :1');
insert into dba_hist_sqlstat values (1592457239, 100, 1, '4ztz048yfq32s', 998877, 1, 5000, 30000000, 45000000, 4200, 180000),
  (1592457239, 101, 1, '4ztz048yfq32s', 998877, 0, 5000, 2000000, 3000000, 10, 0),
  (1592457239, 101, 1, '7h35uxf5uhmm1', 1234567, 600, 24000, 1800000, 4500000, 1200, 600);
insert into dba_sqlset_statements values ('7h35uxf5uhmm1', 1234567, 1000, 40000, 3000000, 7500000, 2000, 1000);
insert into dba_advisor_sqlstats values ('7h35uxf5uhmm1', 1234567, 10, 400, 30000, 75000, 20, 10);
