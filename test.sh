#!/usr/bin/env bash
# Builds every project of All.sln and its tests, then runs all tests under Mono (inside xvfb-run).
# Ends with one line: N passed, N failed
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build All.sln -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
# One Mono process a test assembly, with its own AppDomain. Mono can hang unloading that domain after the tests have
# finished, so a process still running a minute after its "Finished:" line is ended; results are read from -verbose.
# Xvfb runs with -noreset: by default it resets when its last client leaves and drops a client connecting meanwhile, as
# a WinForms process's first form does (libgdiplus opens and closes the display, then Mono opens it again).
tests=$(dotnet sln All.sln list | tr '\\' / | grep '^tests/.*\.Tests\.csproj$' | sed 's|^\(.*\)/\([^/]*\)\.csproj$|\1/bin/Debug/net48/\2.dll|')
python3 - "$runner" $tests -- "$@" <<'PY'
import os, signal, subprocess, sys, threading, time
runner, args = sys.argv[1], sys.argv[2:]
dlls, extra = args[:args.index("--")], args[args.index("--") + 1:]
passed = failed = 0
for dll in dlls:
    proc = subprocess.Popen(["xvfb-run", "-a", "-s", "-screen 0 1280x1024x24 -noreset",
                             "mono", runner, dll, "-noshadow", "-parallel", "none", "-verbose"] + extra,
                            stdin=subprocess.DEVNULL, stdout=subprocess.PIPE, stderr=subprocess.STDOUT, start_new_session=True,
                            text=True, errors="replace")
    end = lambda: proc.poll() is None and os.killpg(proc.pid, signal.SIGKILL)
    # a hung assembly: Mono prints every thread's stack on SIGQUIT, so the log shows where it waits
    dump = lambda: proc.poll() is None and (subprocess.run(["pkill", "-QUIT", "-g", str(proc.pid), "-x", "mono"]), time.sleep(10), end())
    timers = [threading.Timer(3600, dump)]
    timers[0].start()
    started = finished = False
    for line in proc.stdout:
        sys.stdout.write(line)
        text = line.rstrip()
        passed += " [FINISHED] Time: " in text
        passed -= text.endswith("[FAIL]") + text.endswith("[SKIP]")
        failed += text.endswith("[FAIL]")
        started |= text.startswith("  Starting:")
        if text.startswith("  Finished:"):
            finished = True
            timers.append(threading.Timer(60, end)); timers[-1].start()
    proc.wait()
    for t in timers: t.cancel()
    if started and not finished:
        print(os.path.basename(dll) + ": did not finish"); failed += 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or not dlls else 0)
PY
