#!/usr/bin/env bash
# Builds into bin/ and runs the program's jobs; the print job needs the PDF queue of stubs/printer.
cd "$(dirname "$0")/.."
dotnet build -o bin -v q -nologo || exit 1
passed=0 failed=0 tmp=$(mktemp -d)
check() { if [ "$2" = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }

mono bin/SystemPrinting.exe only-one 2> "$tmp/err"
[ $? = 255 ] && grep -qx 'Please, specify filename and printer name' "$tmp/err"
check "usage: one argument exits 255 with the message" $?

# A gray gradient of 600 x 4000 pixels at 300 DPI: three pages of 1500 rows.
gs -q -sDEVICE=pnggray -r300 -g600x4000 -o "$tmp/poster.png" -c '0 1 143 { dup 144 div setgray 0 moveto 1 0 rlineto 0 960 rlineto -1 0 rlineto fill } for showpage'
touch "$tmp/start"
mono bin/SystemPrinting.exe "$tmp/poster.png" PDF
code=$?
for i in $(seq 60); do
  pdf=$(find ~/PDF -name '*.pdf' -newer "$tmp/start" 2>/dev/null | head -n 1)
  [ -n "$pdf" ] && [ -z "$(lpstat -o PDF)" ] && break; sleep 1
done
# One inked box a page; page 1's is 2.5 times as tall as it is wide, as 600 x 1500 pixels are.
boxes=$(gs -q -sDEVICE=bbox -o /dev/null "$pdf" 2>&1 | grep HiRes)
echo "$boxes" | awk -v code=$code '$4 > $2 && $5 > $3 { inked++ } NR == 1 { ratio = ($5 - $3) / ($4 - $2) }
  END { exit !(code == 0 && NR == 3 && inked == 3 && ratio > 2.45 && ratio < 2.55) }'
check "print: exit 0, 3 inked pages, page 1 in the image's proportions" $?

echo "$passed passed, $failed failed"
rm -rf "$tmp"
[ "$failed" = 0 ]
