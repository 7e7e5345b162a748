#!/usr/bin/env bash
# Builds the page and starts it: PostgreSQL (database and schema created when absent), the FastCGI server
# (Mono's ASP.NET, with MONO_IOMAP=all for the Windows paths of the code) and nginx on 127.0.0.1.
# PORT (default 8080) and FCGI_PORT (default 9000) choose the ports.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RUN="$ROOT/.run"
mkdir -p "$RUN"
# The database, its owner and password, as the connection string of Web.config names them.
CONNECTION=$(grep -o 'name="System.Data.SqlClient" connectionString="[^"]*"' "$ROOT/src/Web.config")
setting() { echo "$CONNECTION" | grep -o "$1=[^;\"]*" | cut -d= -f2; }
DB_NAME=$(setting Database)
DB_USER=$(setting "User ID")
DB_PASSWORD=$(setting Password)

dotnet build "$ROOT/Import_F005.csproj" -nologo -v quiet

# PostgreSQL: start the cluster, then create the role, and the database with its schema when absent or when
# db/schema.sql has changed since the database was made (the database's comment keeps the schema's checksum).
read -r PG_VERSION PG_CLUSTER < <(pg_lsclusters -h | awk 'NR==1 {print $1, $2}')
pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" start > /dev/null 2>&1 || true
psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
if [ -z "$(psql_admin -c "SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER'")" ]; then
    psql_admin -c "CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'"
fi
SCHEMA_SUM=$(sha256sum "$ROOT/db/schema.sql" | cut -c1-64)
if [ "$(psql_admin -c "SELECT shobj_description(oid, 'pg_database') FROM pg_database WHERE datname = '$DB_NAME'")" != "$SCHEMA_SUM" ]; then
    psql_admin -c "DROP DATABASE IF EXISTS $DB_NAME WITH (FORCE)"
    psql_admin -c "CREATE DATABASE $DB_NAME OWNER $DB_USER"
    psql_admin -c "COMMENT ON DATABASE $DB_NAME IS '$SCHEMA_SUM'"
    PGPASSWORD=$DB_PASSWORD psql -h 127.0.0.1 -U "$DB_USER" -d "$DB_NAME" -v ON_ERROR_STOP=1 -q -f "$ROOT/db/schema.sql"
fi

# The MSMQ stand-in's private queue that Web.config names.
mkdir -p "$ROOT/src/App_Data/MSMQ/f005import"

# FastCGI server and nginx, replacing those of an earlier start.
for name in fastcgi nginx; do
    if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
done
sleep 1
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 100m;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        # The page's links to its reports are app-relative with Windows separators ("~\UserFiles\..."), which
        # Mono renders as they are; a browser asks for them as ".../~/UserFiles/...".
        rewrite ^.*/~/(.*)\$ /\$1;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_read_timeout 600s;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

URL="http://127.0.0.1:$PORT/Customization/Import_F005.aspx"
for _ in $(seq 1 120); do
    status=$(curl -s -o /dev/null -w '%{http_code}' -m 120 "$URL" || true)
    if [ "$status" != "000" ] && [ "$status" != "502" ]; then break; fi
    sleep 1
done
echo "Import F005 page: $URL"
