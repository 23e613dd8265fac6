-- Stand-in schema: one table for each Oracle view that OraGlance reads, with the columns its
-- statements use. Names with # are quoted, as SQLite takes # in no bare name.
create table "v$database" (name VARCHAR2(9), dbid NUMBER, db_unique_name VARCHAR2(30));
create table "gv$instance" (inst_id NUMBER, instance_number NUMBER, instance_name VARCHAR2(16));
create table "gv$statname" (inst_id NUMBER, "statistic#" NUMBER, name VARCHAR2(64));
create table "gv$sysstat" (inst_id NUMBER, "statistic#" NUMBER, value NUMBER);
create table "gv$osstat" (inst_id NUMBER, stat_name VARCHAR2(64), value NUMBER);
create table "gv$dlm_misc" (inst_id NUMBER, name VARCHAR2(64), value NUMBER);
create table "gv$session_blockers" (inst_id NUMBER, sid NUMBER, "sess_serial#" NUMBER, wait_id NUMBER, wait_event NUMBER,
  wait_event_text VARCHAR2(64), blocker_instance_id NUMBER, blocker_sid NUMBER, "blocker_sess_serial#" NUMBER);
create table "gv$active_session_history" (
  inst_id NUMBER, sample_id NUMBER, sample_time DATE, is_awr_sample VARCHAR2(1), session_id NUMBER, "session_serial#" NUMBER,
  session_type VARCHAR2(10), flags NUMBER, user_id NUMBER, sql_id VARCHAR2(13), is_sqlid_current VARCHAR2(1),
  sql_child_number NUMBER, sql_opcode NUMBER, force_matching_signature NUMBER, top_level_sql_id VARCHAR2(13),
  top_level_sql_opcode NUMBER, sql_opname VARCHAR2(64), sql_plan_hash_value NUMBER, sql_plan_line_id NUMBER,
  sql_plan_operation VARCHAR2(30), sql_plan_options VARCHAR2(30), sql_exec_id NUMBER, sql_exec_start DATE,
  plsql_entry_object_id NUMBER, plsql_entry_subprogram_id NUMBER, plsql_object_id NUMBER, plsql_subprogram_id NUMBER,
  qc_instance_id NUMBER, qc_session_id NUMBER, "qc_session_serial#" NUMBER, event VARCHAR2(64), event_id NUMBER,
  "event#" NUMBER, "seq#" NUMBER, p1text VARCHAR2(64), p1 NUMBER, p2text VARCHAR2(64), p2 NUMBER, p3text VARCHAR2(64),
  p3 NUMBER, wait_class VARCHAR2(64), wait_class_id NUMBER, wait_time NUMBER, session_state VARCHAR2(7),
  time_waited NUMBER, blocking_session_status VARCHAR2(11), blocking_session NUMBER, "blocking_session_serial#" NUMBER,
  blocking_inst_id NUMBER, blocking_hangchain_info VARCHAR2(1), "current_obj#" NUMBER, "current_file#" NUMBER,
  "current_block#" NUMBER, "current_row#" NUMBER, "top_level_call#" NUMBER, top_level_call_name VARCHAR2(64),
  consumer_group_id NUMBER, xid RAW(8), "remote_instance#" NUMBER, time_model NUMBER, in_connection_mgmt VARCHAR2(1),
  in_parse VARCHAR2(1), in_hard_parse VARCHAR2(1), in_sql_execution VARCHAR2(1), in_plsql_execution VARCHAR2(1),
  in_plsql_rpc VARCHAR2(1), in_plsql_compilation VARCHAR2(1), in_java_execution VARCHAR2(1), in_bind VARCHAR2(1),
  in_cursor_close VARCHAR2(1), in_sequence_load VARCHAR2(1), capture_overhead VARCHAR2(1), replay_overhead VARCHAR2(1),
  is_captured VARCHAR2(1), is_replayed VARCHAR2(1), service_hash NUMBER, program VARCHAR2(64), module VARCHAR2(64),
  action VARCHAR2(64), client_id VARCHAR2(64), machine VARCHAR2(64), port NUMBER, ecid VARCHAR2(64),
  tm_delta_time NUMBER, tm_delta_cpu_time NUMBER, tm_delta_db_time NUMBER, delta_time NUMBER,
  delta_read_io_requests NUMBER, delta_write_io_requests NUMBER, delta_read_io_bytes NUMBER,
  delta_write_io_bytes NUMBER, delta_interconnect_io_bytes NUMBER, pga_allocated NUMBER, temp_space_allocated NUMBER);
create table "gv$sql" (inst_id NUMBER, sql_id VARCHAR2(13), sql_text VARCHAR2(1000), sql_fulltext CLOB, plan_hash_value NUMBER,
  first_load_time VARCHAR2(19), executions NUMBER, buffer_gets NUMBER, cpu_time NUMBER, elapsed_time NUMBER,
  disk_reads NUMBER, rows_processed NUMBER);
create table "gv$sqlstats" (inst_id NUMBER, sql_id VARCHAR2(13), sql_text VARCHAR2(1000), sql_fulltext CLOB,
  executions NUMBER, elapsed_time NUMBER);
create table "gv$sql_monitor" (inst_id NUMBER, status VARCHAR2(19), username VARCHAR2(30), module VARCHAR2(64), sid NUMBER,
  "session_serial#" NUMBER, sql_id VARCHAR2(13), sql_text VARCHAR2(2000), elapsed_time NUMBER, cpu_time NUMBER,
  concurrency_wait_time NUMBER, cluster_wait_time NUMBER, user_io_wait_time NUMBER, physical_read_bytes NUMBER,
  "px_server#" NUMBER);
create table dba_hist_sqltext (dbid NUMBER, sql_id VARCHAR2(13), sql_text CLOB);
create table dba_hist_snapshot (snap_id NUMBER, instance_number NUMBER, begin_interval_time TIMESTAMP, end_interval_time TIMESTAMP);
create table dba_hist_sqlstat (dbid NUMBER, snap_id NUMBER, instance_number NUMBER, sql_id VARCHAR2(13), plan_hash_value NUMBER,
  executions_delta NUMBER, buffer_gets_delta NUMBER, cpu_time_delta NUMBER, elapsed_time_delta NUMBER,
  disk_reads_delta NUMBER, rows_processed_delta NUMBER);
create table dba_sqlset_statements (sql_id VARCHAR2(13), plan_hash_value NUMBER, executions NUMBER, buffer_gets NUMBER,
  cpu_time NUMBER, elapsed_time NUMBER, disk_reads NUMBER, rows_processed NUMBER);
create table dba_advisor_sqlstats (sql_id VARCHAR2(13), plan_hash_value NUMBER, executions NUMBER, buffer_gets NUMBER,
  cpu_time NUMBER, elapsed_time NUMBER, disk_reads NUMBER, rows_processed NUMBER);
create table dba_advisor_tasks (task_id INTEGER primary key, task_name VARCHAR2(128), sql_id VARCHAR2(13));
create table dual (dummy VARCHAR2(1));
