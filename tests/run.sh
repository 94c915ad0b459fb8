#!/usr/bin/env bash
# Builds and starts the service with start.sh, loads its own data, calls Service1.svc over SOAP
# as a client does, checks the answers and stops what it started.
cd "$(dirname "$0")/.."
run=$PWD/run pass=0 fail=0
trap 'kill $(cat "$run/fastcgi.pid" "$run/nginx.pid" "$run/mysqld.pid" 2> /dev/null) 2> /dev/null' EXIT
bash start.sh || exit 1

# The stored password is EncryptString("secret") under Web.config's key and IV.
mariadb -S "$run/mysqld.sock" -u root <<'SQL' || exit 1
DELETE FROM core.Users;
DELETE FROM indesign.Catalogs;
INSERT INTO core.Users VALUES (1, 'one@example.com', 'fOH2OAa7M2aS1uJXlD6gBw=='), (2, 'two@example.com', 'fOH2OAa7M2aS1uJXlD6gBw==');
INSERT INTO indesign.Catalogs VALUES (1, 'Spring', 1, 'spring.xml', NULL), (2, 'Summer', 1, 'summer.xml', '/done/summer.indd'), (3, 'Autumn', 2, 'autumn.xml', NULL);
SQL

# call OPERATION ARGUMENTS-XML: prints the operation's result
call()
{
    curl -s http://127.0.0.1:8090/Service1.svc -H 'Content-Type: text/xml; charset=utf-8' \
        -H "SOAPAction: \"http://tempuri.org/IService1/$1\"" \
        --data "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><$1 xmlns=\"http://tempuri.org/\">$2</$1></s:Body></s:Envelope>" |
        sed -n 's:.*Result>\(.*\)</.*Result>.*:\1:p'
}
login()
{
    call Login "<emailid>$1</emailid><password>$2</password>"
}
# check NAME COMMAND...: the test holds when the command succeeds
check()
{
    local name=$1
    shift
    if "$@"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: $name: $*"; fi
}

check "Login answers the user's pending catalogs" [ "$(login one@example.com secret)" = '[{"Id":1,"Name":"Spring","XmlFileName":"spring.xml"}]' ]
check "Login answers the pending catalogs of the user who logged in" [ "$(login two@example.com secret)" = '[{"Id":3,"Name":"Autumn","XmlFileName":"autumn.xml"}]' ]
check "a wrong password is refused" grep -qF "Invalid Username and Password" <<< "$(login one@example.com wrong)"
check "an unknown email is refused" grep -qF "Invalid Username and Password" <<< "$(login nobody@example.com secret)"
check "an empty password is refused" grep -qF "Invalid Username and Password" <<< "$(login one@example.com '')"
check "UpdateIndesignFilePath answers file Updated" [ "$(call UpdateIndesignFilePath '<id>1</id><filepath>/done/spring.indd</filepath>')" = '"file Updated"' ]
answer=$(call UpdateIndesignFilePath "<id>3</id><filepath>/done/$(printf '%01100d' 0).indd</filepath>")
check "a database error answers a fault with no exception details" eval '[[ $answer == *"The request could not be processed"* && $answer != *MySql* ]]'
check "the updated catalog leaves Login's pending list" [ "$(login one@example.com secret)" = '[]' ]
check "GetCatalogXmlbyName answers its catalog with FileUrl" [ "$(call GetCatalogXmlbyName '<catalogName>Autumn</catalogName>')" = '[{"Id":3,"Name":"Autumn","XmlFileName":"autumn.xml","FileUrl":"http://127.0.0.1:8090/data/autumn.xml"}]' ]
check "GetCatalogXmlbyId answers its catalog with FileUrl" [ "$(call GetCatalogXmlbyId '<catalogId>2</catalogId>')" = '[{"Id":2,"Name":"Summer","XmlFileName":"summer.xml","FileUrl":"http://127.0.0.1:8090/data/summer.xml"}]' ]
check "a name with no catalog answers []" [ "$(call GetCatalogXmlbyName '<catalogName>Winter</catalogName>')" = '[]' ]
check "an id with no catalog answers []" [ "$(call GetCatalogXmlbyId '<catalogId>9</catalogId>')" = '[]' ]

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
